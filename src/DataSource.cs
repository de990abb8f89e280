/*
 * Runs queries and commands against a source object that a supplied factory resolves by type,
 * optionally under a Polly policy. Without a policy, each call's task is returned directly; with
 * one, the task is awaited synchronously inside the policy on a thread-pool task.
 */
using Polly;

namespace Seltevex.CommandQuery;

public class DataSource : IDataSource
{
    private readonly Policy? _policy;
    private readonly Func<Type, object> _getDataSource;

    public DataSource(Func<Type, object> getDataSource)
    {
        _getDataSource = getDataSource;
    }
    
    public DataSource(Func<Type, object> getDataSource, Policy policy) : this(getDataSource)
    {
        _policy = policy;
    }

    /// <summary>
    /// Throws InvalidCastException if the factory returns an object not assignable to T.
    /// </summary>
    private T source<T>() => (T)_getDataSource(typeof(T));
    
    public Task<TReturnType> Get<TReturnType, TDataSource>(IQuery<TReturnType, TDataSource> query)
    {
        // The synchronous policy waits for the task, so it also sees faults inside it; Task.Run
        // keeps that wait off the caller's thread.
        return _policy is not null
            ? Task.Run(() => _policy.Execute(() => query.Get(source<TDataSource>()).GetAwaiter().GetResult()))
            : query.Get(source<TDataSource>());
    }

    public Task<TReturnType> Execute<TReturnType, TDataSource>(ICommand<TReturnType, TDataSource> command)
    {
        // With a policy, resolution happens inside the policy's delegate, so each retried attempt
        // asks the factory for a fresh source.
        return _policy is not null
            ? Task.Run(() => _policy.Execute(() => command.Execute(source<TDataSource>()).GetAwaiter().GetResult()))
            : command.Execute(source<TDataSource>());
    }

    public Task Execute<TDataSource>(ICommand<TDataSource> command)
    {
        if(_policy is not null)
            return Task.Run(() => _policy.Execute(() => command.Execute(source<TDataSource>()).GetAwaiter().GetResult()));
        else
            return command.Execute(source<TDataSource>());
    }
}
