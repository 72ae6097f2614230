// Stand-in for the Android host: AndroidX.Fragment (FragmentActivity, Fragment, FragmentManager and transactions, DialogFragment).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace AndroidX.Fragment.App
{
	public class FragmentActivity : Activity
	{
		public FragmentActivity()
		{
			SupportFragmentManager = new FragmentManager(this, null);
		}

		public FragmentManager SupportFragmentManager { get; }

		internal override void MoveFragments(int state) => SupportFragmentManager.SetHostState(state == 0 ? 0 : Math.Max(state, 1));

		public override void OnBackPressed()
		{
			if (!SupportFragmentManager.PopBackStackImmediate())
				base.OnBackPressed();
		}

		internal override void CreateOptionsMenu(IMenu menu)
		{
			base.CreateOptionsMenu(menu);
			foreach (var f in SupportFragmentManager.AllShown())
				if (f.HasOptionsMenu)
					f.OnCreateOptionsMenu(menu, MenuInflater);
		}

		internal override bool DispatchOptionsItem(IMenuItem item)
			=> base.DispatchOptionsItem(item) || SupportFragmentManager.AllShown().Any(f => f.HasOptionsMenu && f.OnOptionsItemSelected(item));
	}

	/// <summary>
	/// A fragment; its states: 0 initializing, 1 created, 2 view and activity created, 3 started, 4 resumed.
	/// </summary>
	public class Fragment : Java.Lang.Object
	{
		internal int State;
		internal int ContainerId;
		internal bool FromLayout;
		internal bool Removing;
		internal int PagerPosition = -1;
		bool _attached;
		FragmentManager _child;

		public Fragment() { }

		public FragmentActivity Activity => _attached ? FragmentManager?.Activity : null;
		public Context Context => Activity;
		public Android.Content.Res.Resources Resources => (Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.")).Resources;
		public FragmentManager FragmentManager { get; internal set; }
		public FragmentManager ChildFragmentManager => _child ??= new FragmentManager(null, this);
		public Bundle Arguments { get; set; }
		public bool HasOptionsMenu { get; set; }
		public View View { get; internal set; }
		public bool IsAdded => _attached && !Removing;
		public bool IsVisible => IsAdded && View != null && View.IsShown;

		public void StartActivity(Intent intent) => (Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity")).StartActivity(intent);

		public virtual void OnCreate(Bundle savedInstanceState) { }

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }

		public virtual void OnActivityCreated(Bundle savedInstanceState) { }

		public virtual void OnStart() { }

		public virtual void OnResume() { }

		public virtual void OnPause() { }

		public virtual void OnStop() { }

		public virtual void OnDestroyView() { }

		public virtual void OnDestroy() { }

		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }

		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

		internal void CreateView(ViewGroup container)
		{
			View = OnCreateView(new LayoutInflater(Activity, ChildFragmentManager), container, null);
			if (View != null)
				OnViewCreated(View, null);
		}

		// Moves the fragment one state up or down at a time, running the callbacks on the way.
		internal void MoveToState(int target)
		{
			while (State < target)
			{
				switch (State)
				{
					case 0:
						_attached = true;
						// OnCreate and the view and activity callbacks always get a null bundle in
						// this stub; in AndroidX they get the saved state when the fragment is
						// recreated.
						OnCreate(null);
						break;
					case 1:
						if (!FromLayout)
						{
							var container = ContainerId == 0 ? null : FragmentManager.FindContainer(ContainerId)
								?? throw new Java.Lang.IllegalStateException("No view found for id 0x" + ContainerId.ToString("x") + " (" + AppRes.Name(ContainerId) + ") for fragment " + GetType().Name);
							CreateView(container);
							if (View != null && container != null)
								container.AddView(View);
						}
						OnActivityCreated(null);
						break;
					case 2:
						OnStart();
						break;
					case 3:
						OnResume();
						break;
				}
				State++;
				_child?.SetHostState(State);
			}
			while (State > target)
			{
				_child?.SetHostState(State - 1);
				switch (State)
				{
					case 4:
						OnPause();
						break;
					case 3:
						OnStop();
						break;
					case 2:
						OnDestroyView();
						View?.Parent?.RemoveView(View);
						View = null;
						break;
					case 1:
						OnDestroy();
						_attached = false;
						break;
				}
				State--;
			}
		}
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly FragmentActivity _activity;
		internal readonly List<Fragment> Added = new List<Fragment>();
		readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();
		readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
		int _hostState;
		bool _executing;

		internal FragmentManager(FragmentActivity activity, Fragment parent)
		{
			_activity = activity;
			Parent = parent;
			_hostState = parent?.State ?? 0;
		}

		internal Fragment Parent { get; }
		internal FragmentActivity Activity => _activity ?? Parent?.Activity;
		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

		public Fragment FindFragmentById(int id) => Added.LastOrDefault(f => f.ContainerId == id);

		internal ViewGroup FindContainer(int id) => (Parent != null ? Parent.View : Activity?.ContentRoot)?.FindViewById(id) as ViewGroup;

		// Fragments added here and, below them, their children.
		internal IEnumerable<Fragment> AllShown() => Added.Where(f => f.State >= 3).SelectMany(f => new[] { f }.Concat(f.ChildFragmentManager.AllShown()));

		internal void Enqueue(FragmentTransaction t)
		{
			_pending.Add(t);
			MainThread.Post(() => ExecutePendingTransactions());
		}

		public bool ExecutePendingTransactions()
		{
			if (_executing || _pending.Count == 0)
				return false;
			_executing = true;
			try
			{
				while (_pending.Count > 0)
				{
					var t = _pending[0];
					_pending.RemoveAt(0);
					Run(t, false);
				}
			}
			finally
			{
				_executing = false;
			}
			return true;
		}

		internal void Run(FragmentTransaction t, bool reverse)
		{
			if (t.AddToStack && !reverse)
				_backStack.Add(t);
			var ops = reverse ? Enumerable.Reverse(t.Ops).ToList() : t.Ops;
			foreach (var op in ops)
			{
				if ((op.Add && !reverse) || (!op.Add && reverse))
				{
					if (Added.Contains(op.Fragment))
						throw new Java.Lang.IllegalStateException("Fragment already added: " + op.Fragment.GetType().Name);
					op.Fragment.FragmentManager = this;
					op.Fragment.ContainerId = op.ContainerId;
					op.Fragment.Removing = false;
					Added.Add(op.Fragment);
					op.Fragment.MoveToState(_hostState);
				}
				else if (Added.Remove(op.Fragment))
				{
					op.Fragment.Removing = true;
					op.Fragment.MoveToState(t.AddToStack && !reverse ? Math.Min(1, op.Fragment.State) : 0);
					if (!t.AddToStack || reverse)
						op.Fragment.FragmentManager = null;
				}
			}
			if (Activity != null)
				Activity.OptionsMenu = null;
		}

		public bool PopBackStackImmediate()
		{
			ExecutePendingTransactions();
			if (_backStack.Count == 0)
				return false;
			var t = _backStack[_backStack.Count - 1];
			_backStack.RemoveAt(_backStack.Count - 1);
			Run(t, true);
			return true;
		}

		internal void SetHostState(int state)
		{
			_hostState = state;
			if (state >= 2)
				ExecutePendingTransactions();
			foreach (var f in Added.ToList())
				f.MoveToState(state);
		}

		// A &lt;fragment&gt; in a layout being inflated: the fragment is made, added and gets its view.
		internal View Inflated(Type type, int id, ViewGroup parent)
		{
			// A layout inflated again (a fragment's view made anew) gets back the fragment it made before.
			var f = Added.FirstOrDefault(x => x.FromLayout && x.ContainerId == id && x.GetType() == type && x.View == null);
			if (f == null)
			{
				f = (Fragment)Activator.CreateInstance(type);
				f.FragmentManager = this;
				f.ContainerId = id;
			}
			f.FromLayout = true;
			if (!Added.Contains(f))
				Added.Add(f);
			f.MoveToState(1);
			f.CreateView(parent);
			if (f.View == null)
				throw new Java.Lang.IllegalStateException("Fragment " + type.Name + " did not create a view.");
			f.View.Id = id;
			if (_hostState > 1)
				MainThread.Post(() => f.MoveToState(_hostState));
			return f.View;
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager _manager;
		internal readonly List<(bool Add, Fragment Fragment, int ContainerId)> Ops = new List<(bool, Fragment, int)>();
		internal bool AddToStack;
		bool _committed;

		internal FragmentTransaction(FragmentManager manager)
		{
			_manager = manager;
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment)
		{
			Ops.Add((true, fragment, containerViewId));
			return this;
		}

		// Removes the fragments in that container (when the transaction runs) and adds this one.
		public FragmentTransaction Replace(int containerViewId, Fragment fragment)
		{
			Ops.Add((false, null, containerViewId));
			return Add(containerViewId, fragment);
		}

		public FragmentTransaction Remove(Fragment fragment)
		{
			Ops.Add((false, fragment, fragment.ContainerId));
			return this;
		}

		public FragmentTransaction AddToBackStack(string name)
		{
			// The name is ignored here; AndroidX keeps it so the entry can be popped by name.
			AddToStack = true;
			return this;
		}

		/// <summary>
		/// Commit always returns 0 here; in AndroidX it returns the back stack entry's id when
		/// AddToBackStack was called, and a negative number otherwise.
		/// </summary>
		public int Commit()
		{
			if (_committed)
				throw new Java.Lang.IllegalStateException("commit already called");
			_committed = true;
			Expand();
			_manager.Enqueue(this);
			return 0;
		}

		public int CommitAllowingStateLoss() => Commit();

		public void CommitNow()
		{
			// CommitNow has no check here; AndroidX throws IllegalStateException if the
			// transaction was added to the back stack or already committed.
			Expand();
			_manager.Run(this, false);
		}


		// Turns "replace" markers into removals of what the container holds when the transaction runs.
		void Expand()
		{
			for (var i = 0; i < Ops.Count; i++)
				if (!Ops[i].Add && Ops[i].Fragment == null)
				{
					var id = Ops[i].ContainerId;
					Ops.RemoveAt(i);
					var remove = _manager.Added.Where(f => f.ContainerId == id).Select(f => (false, f, id)).ToList();
					Ops.InsertRange(i, remove);
					i += remove.Count - 1;
				}
		}
	}

	// A fragment shown as a dialog: OnCreateDialog gives the dialog, shown when the fragment starts.
	public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
	{
		bool _cancelable = true;

		public Dialog Dialog { get; private set; }

		public bool Cancelable
		{
			get => _cancelable;
			set
			{
				_cancelable = value;
				Dialog?.SetCancelable(value);
			}
		}

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

		public virtual void OnCancel(IDialogInterface dialog) { }

		public virtual void OnDismiss(IDialogInterface dialog)
		{
			if (IsAdded)
				FragmentManager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
		}

		/// <summary>
		/// The tag is ignored in this stub; AndroidX adds the fragment under it so
		/// FindFragmentByTag can find it.
		/// </summary>
		public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(0, this).Commit();

		public void Dismiss()
		{
			if (Dialog != null && Dialog.IsShowing)
				Dialog.Dismiss();
			else if (IsAdded)
				OnDismiss(Dialog);
		}

		internal void MakeDialog()
		{
			Dialog = OnCreateDialog(null);
			Dialog.SetCancelable(_cancelable);
			Dialog.SetOnCancelListener(this);
			Dialog.SetOnDismissListener(this);
			if (View != null)
				Dialog.SetContentView(View);
		}

		public override void OnStart()
		{
			base.OnStart();
			if (Dialog == null)
				MakeDialog();
			Dialog.Show();
		}

		public override void OnStop()
		{
			base.OnStop();
			Dialog?.Hide();
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			Dialog = null;
		}
	}
}
