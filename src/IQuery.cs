/*
 * Asynchronous read of a TReturnType from a TDataSource.
 */
namespace Seltevex.CommandQuery;

public interface IQuery<TReturnType, in TDataSource>
{
    Task<TReturnType> Get(TDataSource dataSource);
}
