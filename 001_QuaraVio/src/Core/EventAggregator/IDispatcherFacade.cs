using System;

namespace QuaraVio.Core.EventAggregator
{
	/// <summary>
	/// Provides a way to invoke commands in an specific dispatcher
	/// </summary>
	public interface IDispatcherFacade
	{
		/// <summary>
		/// Asynchronously invokes the specified <see cref="Delegate"/> using the dispatcher, passing the specified argument.
		/// </summary>
		/// <param name="method"><see cref="Delegate"/> to invoke.</param>
		/// <param name="arg">Object to pass as argument to the given method.</param>
		void BeginInvoke(Delegate method, object arg);
	}
}
