/*
 * Runs async delegates synchronously by starting them on the default thread-pool scheduler and
 * blocking on the unwrapped task, so they don't resume on the caller's synchronization context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Client
{
	public static class TaskRunner
	{
		public static TResult RunSync<TResult>( Func<Task<TResult>> func )
		{
			// GetResult rethrows the task's exception directly rather than wrapped in an
			// AggregateException.
			return factory.StartNew( func ).Unwrap().GetAwaiter().GetResult();
		}

		public static void RunSync( Func<Task> func )
		{
			factory.StartNew( func ).Unwrap().GetAwaiter().GetResult();
		}

		private static readonly TaskFactory factory = new TaskFactory( CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default );
	}
}
