/*
 * Carries the outcome of a remote call as a status plus either the exception or the return value,
 * along with any out arguments.
 */
using System;

namespace WebAlvetor.TaskGarden.Core
{
  [Serializable]
  internal sealed class RpcReturnValue
  {
    public RpcStatus Status;
    public Exception Exception;
    public object ReturnValue;
    /// <summary>
    /// Neither factory method sets this, so it stays null unless the caller fills it.
    /// </summary>
    public object[] OutArgs;

    public static RpcReturnValue FromException(Exception exc) => new RpcReturnValue(RpcStatus.Failed)
    {
      Exception = exc
    };

    public static RpcReturnValue FromObject(object obj) => new RpcReturnValue(RpcStatus.Success)
    {
      ReturnValue = obj
    };

    public RpcReturnValue(RpcStatus status) => this.Status = status;
  }
}
