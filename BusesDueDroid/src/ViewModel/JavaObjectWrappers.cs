/*
 * Wraps .NET model objects in Java.Lang.Object subclasses so they can be passed where Android APIs
 * expect Java objects, and exposes the wrapped value through Item. LineStatusJO wraps its status
 * list on first access and reuses that wrapper after that.
 */
using CalraLor.Library.ServiceAgents;
using CalraLor.Library.Common;

using BusesDue.DataModel;
using BusesDue.ServiceAgents;
using BusesDue.ServiceAgents.DataSources;
using BusesDue.Droid.ServiceAgents;
using BusesDue.ViewModel;

namespace BusesDue.Droid.ViewModel
{
	public abstract class JavaObjectWrapper<T> : Java.Lang.Object, IJavaObjectWrapper<T>
	{
		protected JavaObjectWrapper(T item)
		{
			Item = item;
		}

		public T Item { get; }
	}

	public class LineStatusJO : JavaObjectWrapper<LineStatus>
	{
		private StatusesJO _statusesJO;

		public LineStatusJO(LineStatus item) : base(item)
		{
		}

		public StatusesJO StatusesJO
		{
			get
			{
				// While Statuses is null, nothing is cached, so a list that appears later still
				// gets wrapped on the next read.
				if (Item.Statuses == null)
				{
					return null;
				}

				// Once created, the cached wrapper is returned even if Item.Statuses is later
				// replaced with a different list.
				if (_statusesJO == null)
				{
					_statusesJO = new StatusesJO(Item.Statuses);
				}

				return _statusesJO;
			}
		}
	}

	public class StatusesJO : JavaObjectWrapper<System.Collections.Generic.List<Status>>
	{
		public StatusesJO(System.Collections.Generic.List<Status> item) : base(item)
		{
		}
	}
}
