// Stand-in for the Android host: the packaged app (its Resources/ folder, manifest and Resource ids), as the APK would hold them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.StandIn
{
	// The installed app: resource values and files, and the names of its Resource ids.
	public static class AppRes
	{
		public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		static readonly Dictionary<int, (string Kind, string Name)> _names = new Dictionary<int, (string, string)>();
		static readonly Dictionary<(string Kind, string Name), int> _ids = new Dictionary<(string, string), int>();
		static readonly Dictionary<(string Kind, string Name), XElement> _values = new Dictionary<(string, string), XElement>();
		static readonly Dictionary<(string Kind, string Name), string> _files = new Dictionary<(string, string), string>();
		static int _nextId = 0x7f7f0000;

		public static Assembly App { get; private set; }
		public static XElement Manifest { get; private set; }
		public static string PackageName => (string)Manifest?.Attribute("package");

		// Reads the app's packaged resources from the folder of its assembly.
		public static void Load(Assembly app)
		{
			App = app;
			var folder = Path.GetDirectoryName(app.Location);
			_names.Clear(); _ids.Clear(); _values.Clear(); _files.Clear();
			var res = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null)
				?? throw new InvalidOperationException("the app has no Resource class");
			AddIds(res, false);
			AddIds(typeof(Android.Resource), true);
			Manifest = XElement.Load(Path.Combine(folder, "Properties", "AndroidManifest.xml"));
			var resDir = Path.Combine(folder, "Resources");
			foreach (var dir in Directory.GetDirectories(resDir))
			{
				var kind = Path.GetFileName(dir).ToLowerInvariant();
				if (kind == "values")
				{
					foreach (var file in Directory.GetFiles(dir, "*.xml"))
						foreach (var e in XElement.Load(file).Elements())
							_values[(ValueKind(e), Norm((string)e.Attribute("name")))] = e;
				}
				else
				{
					foreach (var file in Directory.GetFiles(dir))
						_files.TryAdd((kind, Norm(Path.GetFileName(file).Split('.')[0])), file);
				}
			}
		}

		static void AddIds(Type res, bool framework)
		{
			foreach (var kindType in res.GetNestedTypes())
			{
				var kind = kindType.Name.ToLowerInvariant();
				foreach (var f in kindType.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
				{
					var name = framework ? "android:" + Norm(f.Name) : Norm(f.Name);
					var id = (int)f.GetValue(null);
					_names[id] = (kind, framework ? "android:" + f.Name : f.Name);
					_ids[(kind, name)] = id;
				}
			}
		}

		static string ValueKind(XElement e)
		{
			var n = e.Name.LocalName;
			switch (n)
			{
				case "string-array": return "array";
				case "dimen": return "dimension";
				default: return n;
			}
		}

		// Resource names compare as Resource.designer.cs makes field names: dots become underscores, case ignored.
		static string Norm(string name) => name.Replace('.', '_').ToLowerInvariant();

		public static string Name(int id) => _names.TryGetValue(id, out var n) ? n.Name : null;

		public static string Kind(int id) => _names.TryGetValue(id, out var n) ? n.Kind : null;

		// The id of a resource name; ids that a layout makes with @+id but Resource has no field for get their own number.
		public static int Id(string kind, string name, bool create = false)
		{
			var key = (kind, name.StartsWith("android:") ? "android:" + Norm(name.Substring(8)) : Norm(name));
			if (_ids.TryGetValue(key, out var id))
				return id;
			if (!create)
				return 0;
			id = ++_nextId;
			_ids[key] = id;
			_names[id] = (kind, name);
			return id;
		}

		// "@kind/name", "@+id/name" or "@android:kind/name" → (kind, name); null for a literal.
		public static (string Kind, string Name)? Ref(string value)
		{
			if (value == null || value.Length < 2 || (value[0] != '@' && value[0] != '?'))
				return null;
			var s = value.Substring(1).TrimStart('+');
			var android = s.StartsWith("android:");
			if (android)
				s = s.Substring(8);
			var slash = s.IndexOf('/');
			var kind = slash < 0 ? "attribute" : s.Substring(0, slash);
			kind = kind == "attr" ? "attribute" : kind == "dimen" ? "dimension" : kind == "bool" ? "boolean" : kind;
			return (kind, (android ? "android:" : "") + s.Substring(slash + 1));
		}

		public static XElement Value(int id) => _names.TryGetValue(id, out var n) ? Value(n.Kind, n.Name) : null;

		public static XElement Value(string kind, string name)
		{
			_values.TryGetValue((kind, Norm(name)), out var e);
			return e;
		}

		public static string File(int id)
		{
			if (_names.TryGetValue(id, out var n) && _files.TryGetValue((n.Kind, Norm(n.Name)), out var f))
				return f;
			return null;
		}

		public static XElement Xml(int id)
		{
			var file = File(id) ?? throw NotFound(id);
			return XElement.Load(file);
		}

		static Exception NotFound(int id) => new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + (Name(id) ?? "unknown") + ")");

		// A text attribute or value: a literal, or "@string/x" resolved.
		public static string Text(string value)
		{
			var r = Ref(value);
			if (r == null)
				return value;
			return String(Id("string", r.Value.Name));
		}

		public static string String(int id)
		{
			var e = Value(id);
			if (e == null || Kind(id) != "string")
				throw NotFound(id);
			return Text(e.Value);
		}

		public static string[] Array(int id)
		{
			var e = Value(id) ?? throw NotFound(id);
			return e.Elements("item").Select(i => Text(i.Value)).ToArray();
		}

		// A colour value "#rrggbb", as ARGB.
		public static int Color(string value)
		{
			var argb = uint.Parse(value.Trim().TrimStart('#'), NumberStyles.HexNumber);
			return (int)(0xFF000000 | argb);
		}

		public static int Color(int id) => Color((Value(id) ?? throw NotFound(id)).Value);

		public static float Dimension(int id)
		{
			var e = Value(id) ?? throw NotFound(id);
			var v = e.Value.Trim();
			var unit = new string(v.SkipWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
			var n = float.Parse(v.Substring(0, v.Length - unit.Length), CultureInfo.InvariantCulture);
			return n * Host.Display.Density;
		}

		// The resource's own file (drawables are blank: the device keeps their name).
		public static string Drawable(int id)
		{
			if (File(id) == null)
				throw NotFound(id);
			return Name(id);
		}
	}
}
