/*
 * Commands acting on a data source, with or without a result.
 */
namespace Seltevex.CommandQuery;

public interface ICommand<in TDataSource>
{
    Task Execute(TDataSource dataSource);
}

public interface ICommand<TResult, in TDataSource>
{
    Task<TResult> Execute(TDataSource dataSource);
}
