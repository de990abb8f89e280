/*
 * Adds each command-line argument to an in-memory shelf through a command, then lists, clears and
 * lists it again, with every query and command going through one data source.
 */
#:project ../src/Seltevex.CommandQuery.csproj
using Polly;
using Seltevex.CommandQuery;

var shelf = new Shelf();
// The resolver ignores the requested type and returns the one shelf, so all calls share it.
var dataSource = new DataSource(_ => shelf, Policy.Handle<IOException>().Retry(2));

foreach (var item in args)
    Console.WriteLine($"Added {item}, count {await dataSource.Execute(new AddItem(item))}");
Console.WriteLine($"Shelf: [{await dataSource.Get(new ListItems())}]");
await dataSource.Execute(new ClearItems());
Console.WriteLine($"Cleared: [{await dataSource.Get(new ListItems())}]");

class Shelf : List<string>;

class ListItems : IQuery<string, Shelf>
{
    public Task<string> Get(Shelf shelf) => Task.FromResult(string.Join(", ", shelf));
}

class AddItem(string item) : ICommand<int, Shelf>
{
    public Task<int> Execute(Shelf shelf)
    {
        shelf.Add(item);
        return Task.FromResult(shelf.Count);
    }
}

class ClearItems : ICommand<Shelf>
{
    public Task Execute(Shelf shelf)
    {
        shelf.Clear();
        return Task.CompletedTask;
    }
}
