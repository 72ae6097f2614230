// Stand-in for the Android host: Android.Widget, Android.Text, Android.Database, Android.Graphics (Color, Drawables) of Mono.Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.StandIn;
using Android.Views;

namespace Android.Widget
{
	/// <summary>
	/// Imitates Android widgets as in-memory views: text and check state change in place, and list
	/// views build a child view for every adapter row. Taps come through AdapterView.TapRow, which
	/// sends them to a row's own click handlers, to an enabled check box shown in the row, or else
	/// to ItemClick.
	/// </summary>
	public enum ToastLength
	{
		Short = 0, Long = 1
	}

	// A toast is recorded as shown (Recorder "toast: ...").
	public class Toast : Java.Lang.Object
	{
		string _text;

		public Toast(Context context) { }

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { _text = text };

		/// <summary>
		/// The gravity and offsets are ignored; Android uses them to place the toast on screen.
		/// </summary>
		public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }

		public void Show() => Recorder.Record("toast: " + _text);
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
	}

	public class TextView : View
	{
		string _text = "";

		public TextView(Context context) : base(context) { }

		public virtual string Text
		{
			get => _text;
			set
			{
				_text = value ?? "";
				TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(new Java.Lang.String(_text)));
			}
		}

		public string Hint { get; set; }
		public Android.Text.Method.IMovementMethod MovementMethod { get; set; }

		public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

		// Colours are not drawn on this device.
		public void SetTextColor(Android.Graphics.Color color) { }
		public void SetTextColor(Android.Content.Res.ColorStateList colors) { }

		protected internal override void OnFinishInflate()
		{
			if (Attrs.TryGetValue("android:text", out var text))
				_text = AppRes.Text(text);
			if (Attrs.TryGetValue("android:hint", out var hint))
				Hint = AppRes.Text(hint);
		}

		internal override string Describe() => "\"" + Text + "\"" + (Text == "" && Hint != null ? " (hint \"" + Hint + "\")" : "");
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
	}

	public abstract class CompoundButton : Button
	{
		bool _checked;

		protected CompoundButton(Context context) : base(context) { }

		public virtual bool Checked
		{
			get => _checked;
			set
			{
				if (_checked == value)
					return;
				_checked = value;
				if (value && this is RadioButton && Parent is RadioGroup g)
					g.Checked(this);
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public virtual void Toggle() => Checked = !Checked;

		// A tap toggles the button, then runs its click handlers.
		public override bool PerformClick()
		{
			Toggle();
			base.PerformClick();
			// Always true here, whereas Android's CompoundButton returns what its base click
			// handling reports, which is false without a click listener. TapRow therefore treats a
			// tapped check-box row as handled and raises no ItemClick.
			return true;
		}

		protected internal override void OnFinishInflate()
		{
			base.OnFinishInflate();
			_checked = Attrs.TryGetValue("android:checked", out var c) && c == "true";
		}

		internal override string Describe() => base.Describe() + (Checked ? " [x]" : " [ ]");

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; }
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context) { }

		public override void Toggle()
		{
			if (!Checked)
				Checked = true;
		}
	}

	public class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context) : base(context) { }

		internal void Checked(CompoundButton button)
		{
			foreach (var r in Children.OfType<RadioButton>().Where(r => r != button))
				r.Checked = false;
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }

		internal string Image { get; private set; }

		public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) => Image = drawable?.Name;

		internal override string Describe() => Image == null ? null : "image " + Image;
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }

		internal override string Describe() => "(busy)";
	}

	public class TimePicker : FrameLayout
	{
		public TimePicker(Context context) : base(context) { }
	}

	public interface IAdapter : Java.Lang.IJavaObject
	{
		int Count { get; }
		View GetView(int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public interface IListAdapter : IAdapter
	{
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

		public abstract int Count { get; }
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		/// <summary>
		/// Duplicates are allowed, and removing an unregistered observer does nothing; Android's
		/// BaseAdapter throws IllegalStateException in both cases.
		/// </summary>
		public void RegisterDataSetObserver(DataSetObserver observer) => _observers.Add(observer);
		public void UnregisterDataSetObserver(DataSetObserver observer) => _observers.Remove(observer);

		public virtual void NotifyDataSetChanged()
		{
			foreach (var o in _observers.ToList())
				o.OnChanged();
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
	}

	// A row per item: the layout (a TextView) inflated and given the item's text.
	public class ArrayAdapter<T> : BaseAdapter<T>
	{
		readonly Context _context;
		readonly int _resource;
		readonly IList<T> _items;

		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
		{
			_context = context; _resource = textViewResourceId; _items = objects;
		}

		public override T this[int position] => _items[position];
		public override int Count => _items.Count;
		public override long GetItemId(int position) => position;

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = (TextView)(convertView ?? LayoutInflater.From(_context).Inflate(_resource, parent, false));
			// A null item shows as empty text here, whereas Android's ArrayAdapter calls toString
			// on the item and throws.
			view.Text = _items[position]?.ToString();
			return view;
		}
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context context) : base(context) { }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		// A tap on a row: a row that handles clicks itself takes it, else the list raises ItemClick.
		internal void TapRow(int position, bool longTap)
		{
			var row = GetChildAt(position);
			if (longTap)
				row.PerformLongClick();
			else if (!row.PerformClick())
			{
				// A row holding a check box is tapped on it (it covers the row); other rows raise ItemClick.
				var box = Host.Shown(row).OfType<CompoundButton>().FirstOrDefault(c => c.Enabled);
				if (box != null)
					box.PerformClick();
				else
					RowClicked(position);
			}
		}

		internal virtual void RowClicked(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));

		internal override string Describe() => ChildCount + " rows";

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(int position)
			{
				Position = position;
			}

			public int Position { get; }
		}

	}

	// Asks its adapter for every row (GetView), again on NotifyDataSetChanged; the rows are its children.
	public class ListView : AdapterView
	{
		IListAdapter _adapter;
		readonly Observer _observer;

		public ListView(Context context) : base(context)
		{
			_observer = new Observer(Render);
		}

		public IListAdapter Adapter
		{
			get => _adapter;
			set
			{
				_adapter?.UnregisterDataSetObserver(_observer);
				_adapter = value;
				_adapter?.RegisterDataSetObserver(_observer);
				Render();
			}
		}

		void Render()
		{
			var old = Children.ToList();
			RemoveAllViews();
			// Every item gets a view at once, each reusing the old child at its position as
			// convertView; Android's ListView builds only the rows on screen and recycles rows
			// that scroll off.
			for (var i = 0; i < (_adapter?.Count ?? 0); i++)
				AddView(_adapter.GetView(i, i < old.Count ? old[i] : null, this));
		}

		internal sealed class Observer : DataSetObserver
		{
			readonly Action _changed;

			public Observer(Action changed)
			{
				_changed = changed;
			}

			public override void OnChanged() => _changed();
		}
	}

	public interface IExpandableListAdapter : Java.Lang.IJavaObject
	{
		int GroupCount { get; }
		int GetChildrenCount(int groupPosition);
		View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
	}

	public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
	{

		public abstract int GroupCount { get; }
		public abstract bool HasStableIds { get; }
		public abstract int GetChildrenCount(int groupPosition);
		public abstract Java.Lang.Object GetGroup(int groupPosition);
		public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
		public abstract long GetGroupId(int groupPosition);
		public abstract long GetChildId(int groupPosition, int childPosition);
		public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		public abstract bool IsChildSelectable(int groupPosition, int childPosition);
	}

	// Shows a row per group and, under each expanded group, its children; tapping a group expands or collapses it.
	public class ExpandableListView : ListView
	{
		IExpandableListAdapter _adapter;
		readonly HashSet<int> _expanded = new HashSet<int>();
		readonly List<(int Group, int Child)> _rows = new List<(int, int)>();

		public ExpandableListView(Context context) : base(context) { }

		public void SetAdapter(IExpandableListAdapter adapter)
		{
			_adapter = adapter;
			_expanded.Clear();
			Render();
		}

		void Render()
		{
			RemoveAllViews();
			_rows.Clear();
			for (var g = 0; g < (_adapter?.GroupCount ?? 0); g++)
			{
				var open = _expanded.Contains(g);
				_rows.Add((g, -1));
				AddView(_adapter.GetGroupView(g, open, null, this));
				if (!open)
					continue;
				var n = _adapter.GetChildrenCount(g);
				for (var c = 0; c < n; c++)
				{
					_rows.Add((g, c));
					AddView(_adapter.GetChildView(g, c, c == n - 1, null, this));
				}
			}
		}

		// Tapping a group row expands or collapses it.
		internal override void RowClicked(int position)
		{
			var (g, c) = _rows[position];
			// A child row does nothing here and no row raises ItemClick; Android's
			// ExpandableListView reports these taps to its group and child click listeners.
			if (c >= 0)
				return;
			if (!_expanded.Remove(g))
				_expanded.Add(g);
			Render();
		}

	}
}

namespace Android.Database
{
	public abstract class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged() { }
	}
}

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text)
		{
			Text = text;
		}

		public IEnumerable<char> Text { get; }
	}

}

namespace Android.Text.Method
{
	public interface IMovementMethod : Java.Lang.IJavaObject
	{
	}

	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static IMovementMethod Instance { get; } = new LinkMovementMethod();
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		readonly int _argb;

		public Color(int argb)
		{
			_argb = argb;
		}

		public override string ToString() => "#" + ((uint)_argb).ToString("X8");
	}
}

namespace Android.Graphics.Drawables
{
	// A drawable of the app's resources, known by its name.
	public class Drawable : Java.Lang.Object
	{
		public Drawable(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color) : base(color.ToString())
		{
			Color = color;
		}

		public Color Color { get; }
	}
}
