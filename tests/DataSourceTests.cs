/*
 * Tests DataSource with small queries and commands over a list-backed Shelf: results come back,
 * the source is resolved by its type, and a retry policy re-runs both source resolution and
 * faulted tasks.
 */
using Polly;
using Xunit;

namespace Seltevex.CommandQuery.Tests;

public class Shelf : List<string>;

class CountItems : IQuery<int, Shelf>
{
    public Task<int> Get(Shelf shelf) => Task.FromResult(shelf.Count);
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

class FailInsideTask : IQuery<int, Shelf>, ICommand<int, Shelf>, ICommand<Shelf>
{
    public Task<int> Get(Shelf shelf) => Task.FromException<int>(new InvalidOperationException());
    /// <summary>
    /// Both Execute methods take a Shelf and differ only in return type, so this one is explicit
    /// and callers pick it by type arguments.
    /// </summary>
    Task<int> ICommand<int, Shelf>.Execute(Shelf shelf) => Get(shelf);
    public Task Execute(Shelf shelf) => Get(shelf);
}

public class DataSourceTests
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test starts with a one-item shelf.
    /// </summary>
    private readonly Shelf _shelf = ["Dune"];
    private readonly Policy _retry = Policy.Handle<InvalidOperationException>().Retry(1);

    [Fact]
    public async Task Get_runs_the_query_on_the_source_resolved_by_its_type()
    {
        // Any other type yields a string, so a count of 1 shows the resolver was asked for Shelf.
        var dataSource = new DataSource(type => type == typeof(Shelf) ? _shelf : "other");
        Assert.Equal(1, await dataSource.Get(new CountItems()));
    }

    [Fact]
    public async Task Execute_returns_the_command_result()
    {
        Assert.Equal(2, await new DataSource(_ => _shelf).Execute(new AddItem("Emma")));
        Assert.Equal("Emma", _shelf[1]);
    }

    [Fact]
    public async Task Execute_without_result_changes_the_source()
    {
        await new DataSource(_ => _shelf).Execute(new ClearItems());
        Assert.Empty(_shelf);
    }

    [Fact]
    public async Task Policy_retries_each_call_and_resolves_the_source_afresh()
    {
        var calls = 0;
        // The resolver throws on even-numbered calls, so each operation fails once and succeeds on
        // its retry: three operations make six calls.
        var dataSource = new DataSource(_ => calls++ % 2 == 0 ? throw new InvalidOperationException() : _shelf, _retry);
        Assert.Equal(2, await dataSource.Execute(new AddItem("Emma")));
        Assert.Equal(2, await dataSource.Get(new CountItems()));
        await dataSource.Execute(new ClearItems());
        Assert.Equal((0, 6), (_shelf.Count, calls));
    }

    [Fact]
    public async Task Error_paths()
    {
        var wrongType = new DataSource(_ => "not a shelf");
        await Assert.ThrowsAsync<InvalidCastException>(() => wrongType.Get(new CountItems()));

        var calls = 0;
        var retried = new DataSource(_ => { calls++; return _shelf; }, _retry);
        var fail = new FailInsideTask();
        await Assert.ThrowsAsync<InvalidOperationException>(() => retried.Get(fail));
        await Assert.ThrowsAsync<InvalidOperationException>(() => retried.Execute<int, Shelf>(fail));
        await Assert.ThrowsAsync<InvalidOperationException>(() => retried.Execute<Shelf>(fail));
        // Retry(1) gives two attempts for each of the three calls, each resolving the shelf again.
        Assert.Equal(6, calls);
    }
}
