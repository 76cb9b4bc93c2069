/*
 * An exception signalling that an asynchronous operation was cancelled, with a default message
 * when none is supplied.
 */
using System;

namespace Zenmetor.AsyncOperations
{
  public class AsyncOperationCancelledException : Exception
  {
    public AsyncOperationCancelledException(string message) : base(message) { }

    public AsyncOperationCancelledException() : base("AsyncOperation was cancelled") { }
  }
}
