using System;
using System.Linq;

namespace QuaraVio.Core.EventAggregator
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Generic Composite event class. It is used to define a Publish/Subscribe mechanism.
  /// </summary>
  /// <typeparam name="TPayload">Type of object to use in the publication of the event.</typeparam>
  /// <remarks>
  /// Publish/Subscribe Event Mechanism, where <see cref="Action{T}"/> acts as its delegate type. You can subscribe to 
  /// CompositeUnityBaseEvent by passing delegate that needs to be executed when <see cref="Publish"/> method is called.
  /// Similarly, you can Unsubscribe to the <see cref="Action{T}"/>. remove the passed delegates from the event subscription list.
  /// You can also subscribe specifying the EventSubscription filter to the event.
  /// </remarks>
  public class CompositeUnityBaseEvent<TPayload> : EventBase
  {
    /// <summary>
    /// Initializes a new instance of <see cref="CompositeUnityBaseEvent{TPayload}"/>.
    /// </summary>
    public CompositeUnityBaseEvent() {}

	/// <summary>
	/// Defaults to keepSubscriberReferenceAlive false and no filter, so every published payload
	/// reaches the action.
	/// </summary>
	public global::QuaraVio.Core.EventAggregator.SubscriptionToken Subscribe(global::System.Action<TPayload> action)
	{
		return this.Subscribe(action, false, null as global::System.Predicate<TPayload>);
	}

	public global::QuaraVio.Core.EventAggregator.SubscriptionToken Subscribe(global::System.Action<TPayload> action, bool keepSubscriberReferenceAlive)
	{
		return this.Subscribe(action, keepSubscriberReferenceAlive, null as global::System.Predicate<TPayload>);
	}

	/// <summary>
	/// The filter shares the action's keepSubscriberReferenceAlive flag. The fallback accepts every
	/// payload and is always kept alive, because this subscription is the only holder of that
	/// lambda.
	/// </summary>
	public global::QuaraVio.Core.EventAggregator.SubscriptionToken Subscribe(global::System.Action<TPayload> action, bool keepSubscriberReferenceAlive, global::System.Predicate<TPayload> filter)
	{
		var d = new global::QuaraVio.Core.EventAggregator.DelegateReference(action, keepSubscriberReferenceAlive);
		global::QuaraVio.Core.EventAggregator.DelegateReference f;
		if (filter != null)
			f = new global::QuaraVio.Core.EventAggregator.DelegateReference(filter, keepSubscriberReferenceAlive);
		else
			f = new global::QuaraVio.Core.EventAggregator.DelegateReference(new Predicate<TPayload>(a => true), true);

		var s = new global::QuaraVio.Core.EventAggregator.EventSubscription<TPayload>(d, f);

		return this.InternalSubscribe(s);
	}

	/// <summary>
	/// Each subscription's filter decides whether this payload reaches its action.
	/// </summary>
	public void Publish(TPayload payload)
	{
		this.InternalPublish(payload);
	}

	/// <summary>
	/// Removes only the first subscription whose Action equals the delegate (same target and
	/// method); duplicate subscriptions of that delegate stay registered.
	/// </summary>
	public void Unsubscribe(global::System.Action<TPayload> subscriber)
	{
		// Lookup and removal share one lock so the list cannot change between finding the item and
		// removing it.
		lock (this.Subscriptions)
		{
			var item = this.Subscriptions.Cast<global::QuaraVio.Core.EventAggregator.EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);
			if (item != null)
				this.Subscriptions.Remove(item);
		}
	}

	/// <summary>
	/// Matches on the action alone; a subscription's filter has no effect on the result.
	/// </summary>
	public bool Contains(global::System.Action<TPayload> subscriber)
	{
		global::QuaraVio.Core.EventAggregator.IEventSubscription item;
		lock (this.Subscriptions)
		{
			item = this.Subscriptions.Cast<global::QuaraVio.Core.EventAggregator.EventSubscription<TPayload>>().FirstOrDefault(evt => evt.Action == subscriber);
		}

		return (item != null);
	}
  }

  /// <summary>
  /// Generic Composite event class. It is used to define a Publish/Subscribe mechanism.
  /// </summary>
  /// <remarks>
  /// Publish/Subscribe Event Mechanism, where <see cref="Action{T}"/> acts as its delegate type. You can subscribe to 
  /// CompositeUnityBaseEvent by passing delegate that needs to be executed when <see cref="Publish"/> method is called.
  /// Similarly, you can Unsubscribe to the <see cref="Action{T}"/>. remove the passed delegates from the event subscription list.
  /// You can also subscribe specifying the EventSubscription filter to the event.
  /// </remarks>
  public class CompositeUnityBaseEvent : EventBase
  {
    /// <summary>
    /// Initializes a new instance of <see cref="CompositeUnityBaseEvent"/>.
    /// </summary>
    public CompositeUnityBaseEvent() {}

    /// <summary>
    /// Same rules as the generic event, but Publish passes a null payload, so any filter given here
    /// always receives null.
    /// </summary>
    public global::QuaraVio.Core.EventAggregator.SubscriptionToken Subscribe(global::System.Action action)
    {
      return this.Subscribe(action, false, (global::System.Predicate<object>) null);
    }

    public global::QuaraVio.Core.EventAggregator.SubscriptionToken Subscribe(global::System.Action action, bool keepSubscriberReferenceAlive)
    {
      return this.Subscribe(action, keepSubscriberReferenceAlive, null as global::System.Predicate<object>);
    }

    public global::QuaraVio.Core.EventAggregator.SubscriptionToken Subscribe(global::System.Action action, bool keepSubscriberReferenceAlive, global::System.Predicate<object> filter)
    {
      var d = new global::QuaraVio.Core.EventAggregator.DelegateReference(action, keepSubscriberReferenceAlive);
      global::QuaraVio.Core.EventAggregator.DelegateReference f;
      if (filter != null)
        f = new global::QuaraVio.Core.EventAggregator.DelegateReference(filter, keepSubscriberReferenceAlive);
      else
        f = new global::QuaraVio.Core.EventAggregator.DelegateReference(new Predicate<object>(a => true), true);

      var s = new global::QuaraVio.Core.EventAggregator.EventSubscription(d, f);

      return this.InternalSubscribe(s);
    }

    public void Publish()
    {
      this.InternalPublish(null);
    }

    /// <summary>
    /// Only the first matching subscription is removed, as in the generic version.
    /// </summary>
    public void Unsubscribe(global::System.Action subscriber)
    {
      lock (this.Subscriptions)
      {
        var item = this.Subscriptions.Cast<global::QuaraVio.Core.EventAggregator.EventSubscription>().FirstOrDefault(evt => evt.Action == subscriber);
        if (item != null)
          this.Subscriptions.Remove(item);
      }
    }

    public bool Contains(global::System.Action subscriber)
    {
      global::QuaraVio.Core.EventAggregator.IEventSubscription item;
      lock (this.Subscriptions)
      {
        item = 
          this.Subscriptions.Cast<global::QuaraVio.Core.EventAggregator.EventSubscription>().FirstOrDefault(evt => evt.Action == subscriber);
      }

      return (item != null);
    }
  }
}
