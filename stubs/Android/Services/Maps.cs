// Stand-in for Google Maps (Android.Gms.Maps, .Model) and maps-utils' IconGenerator: markers, polylines and the camera kept in memory, OnMapReady called, markers tappable by the runner.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback : IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        internal GoogleMap Map;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new MapView(Context) { Fragment = this };

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            if (Map == null)
            {
                Map = new GoogleMap();
                MapHost.Fragments.Add(new WeakReference<SupportMapFragment>(this));
            }
            MainThread.Post(() => callback.OnMapReady(Map));
        }
    }

    /// <summary>The map's view: `screen` shows its markers, line and camera.</summary>
    internal sealed class MapView : FrameLayout
    {
        internal SupportMapFragment Fragment;

        public MapView(Context context) : base(context)
        {
        }

        internal override string Describe() => Fragment.Map is GoogleMap m
            ? "map: " + string.Concat(m.Markers.Select((k, i) => "marker " + i + " " + k + "; ")) + (m.Polylines.Count > 0 ? "line through " + m.Polylines.Sum(l => l.Points.Count) + " points; " : "")
                + "camera " + m.CameraPosition.Target
            : "map (loading)";
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool MapToolbarEnabled { get; set; } = true;
        public bool MyLocationButtonEnabled { get; set; } = true;
    }

    public class GoogleMap : Java.Lang.Object
    {
        internal readonly List<Marker> Markers = new List<Marker>();
        internal readonly List<Polyline> Polylines = new List<Polyline>();
        private bool _myLocationEnabled;
        private int _nextId;

        public event EventHandler<MarkerClickEventArgs> MarkerClick;

        public UiSettings UiSettings { get; } = new UiSettings();
        public CameraPosition CameraPosition { get; internal set; } = new CameraPosition(new LatLng(0, 0));

        // The location layer needs the location permission, as on a phone (SecurityException there).
        public bool MyLocationEnabled
        {
            get => _myLocationEnabled;
            set => _myLocationEnabled = !value || DeviceState.LocationPermissionGranted ? value : throw new RuntimeException("my location requires permission ACCESS_FINE_LOCATION or ACCESS_COARSE_LOCATION");
        }

        public bool SetIndoorEnabled(bool enabled) => enabled;

        public void Clear()
        {
            Markers.Clear();
            Polylines.Clear();
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker("m" + _nextId++, options);
            Markers.Add(marker);
            return marker;
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            var polyline = new Polyline(options);
            Polylines.Add(polyline);
            return polyline;
        }

        public void MoveCamera(CameraUpdate update) => CameraPosition = update.Apply(CameraPosition);

        /// <summary>
        /// A tap only raises MarkerClick here. By default, Google Maps also moves the camera to the
        /// marker and opens its info window.
        /// </summary>
        internal void TapMarker(Marker marker) => MarkerClick?.Invoke(this, new MarkerClickEventArgs(marker));

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(Marker marker)
            {
                Marker = marker;
            }

            public Marker Marker { get; }
        }
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal Func<CameraPosition, CameraPosition> Apply;
    }

    public class CameraUpdateFactory : Java.Lang.Object
    {
        // How far the camera zooms does not matter without a screen.
        public static CameraUpdate ZoomTo(float zoom) => new CameraUpdate { Apply = c => c };

        // Centres the camera on the bounds.
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate { Apply = c => new CameraPosition(bounds.Center) };
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        /// <summary>
        /// The values are kept as given here. Google Maps clamps latitude to -90..90 and wraps
        /// longitude into -180..180, so LatLng(0, 190) has longitude -170 there.
        /// </summary>
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => FormattableString.Invariant($"{Latitude:0.######},{Longitude:0.######}");
    }

    public class LatLngBounds : Java.Lang.Object
    {
        public LatLng Southwest { get; private set; }
        public LatLng Northeast { get; private set; }
        /// <summary>
        /// The centre is a plain average here, so bounds across the 180th meridian
        /// (Southwest.Longitude 170, Northeast.Longitude -170) give longitude 0. Google Maps gives
        /// a point on the 180th meridian for them.
        /// </summary>
        public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);

        public class Builder : Java.Lang.Object
        {
            private readonly List<LatLng> _points = new List<LatLng>();

            public Builder Include(LatLng point)
            {
                _points.Add(point);
                return this;
            }

            /// <summary>
            /// Longitude is a plain min and max here, so points at 179 and -179 give bounds 358
            /// degrees wide. The Maps builder takes the 2-degree span across the 180th meridian
            /// instead.
            /// </summary>
            public LatLngBounds Build()
            {
                if (_points.Count == 0)
                    throw new IllegalStateException("no included points");
                return new LatLngBounds
                {
                    Southwest = new LatLng(_points.Min(p => p.Latitude), _points.Min(p => p.Longitude)),
                    Northeast = new LatLng(_points.Max(p => p.Latitude), _points.Max(p => p.Longitude))
                };
            }
        }
    }

    public class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target)
        {
            Target = target;
        }

        public LatLng Target { get; }
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        internal Android.Graphics.Bitmap Bitmap;
    }

    public class BitmapDescriptorFactory : Java.Lang.Object
    {
        public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) => new BitmapDescriptor { Bitmap = image };
    }

    public class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position;
        internal BitmapDescriptor Icon;

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
        /// <summary>
        /// The anchor is ignored here, while Google Maps places the icon so that its point (u, v)
        /// sits on the marker's position.
        /// </summary>
        public MarkerOptions Anchor(float u, float v) => this;
    }

    public class Marker : Java.Lang.Object
    {
        internal Marker(string id, MarkerOptions options)
        {
            Id = id;
            Position = options.Position;
            Icon = options.Icon;
        }

        public string Id { get; }
        public LatLng Position { get; set; }
        internal BitmapDescriptor Icon;

        // What the marker shows: its icon's text (the icon is drawn from it), else its position.
        public override string ToString() => (Icon?.Bitmap?.Text ?? "marker") + " at " + Position;
    }

    public class PatternItem : Java.Lang.Object
    {
    }

    public sealed class Dot : PatternItem
    {
    }

    public sealed class Gap : PatternItem
    {
        public Gap(float length)
        {
        }
    }

    public class JointType : Java.Lang.Object
    {
        public const int Round = 2;
    }

    public class Cap : Java.Lang.Object
    {
    }

    public sealed class RoundCap : Cap
    {
    }

    public class PolylineOptions : Java.Lang.Object
    {
        internal readonly List<LatLng> Points = new List<LatLng>();

        public PolylineOptions Add(LatLng point) { Points.Add(point); return this; }
        // How the line is drawn (geodesic, dotted, round joints and caps) does not matter without a screen.
        public PolylineOptions Geodesic(bool geodesic) => this;
        public PolylineOptions InvokePattern(IList<PatternItem> pattern) => this;
        public PolylineOptions InvokeJointType(int jointType) => this;
        public PolylineOptions InvokeStartCap(Cap cap) => this;
        public PolylineOptions InvokeEndCap(Cap cap) => this;
    }

    public class Polyline : Java.Lang.Object
    {
        internal Polyline(PolylineOptions options)
        {
            Points = options.Points.ToList();
        }

        public IList<LatLng> Points { get; set; }
    }
}

namespace Com.Google.Maps.Android.UI
{
    /// <summary>Makes a marker icon: a bubble holding the text, whose pointer tip is at (AnchorU, AnchorV).</summary>
    public class IconGenerator : Java.Lang.Object
    {
        public const int StyleRed = 3;

        public IconGenerator(Context context)
        {
        }

        public float AnchorU => 0.5f;
        public float AnchorV => 1f;

        /// <summary>
        /// The style is ignored here, while maps-utils recolours the bubble (red for StyleRed).
        /// </summary>
        public void SetStyle(int style)
        {
        }

        public global::Android.Graphics.Bitmap MakeIcon(string text) => new global::Android.Graphics.Bitmap { Text = text };
    }
}

namespace Android.Graphics
{
    /// <summary>A bitmap is kept as the text drawn into it, not as pixels.</summary>
    public class Bitmap : Java.Lang.Object
    {
        internal string Text;
    }
}

namespace Android.StandIn
{
    using Android.Gms.Maps;
    using Android.Gms.Maps.Model;

    /// <summary>The map on screen, for the host runner ("marker N") and tests.</summary>
    public static class MapHost
    {
        internal static readonly List<WeakReference<SupportMapFragment>> Fragments = new List<WeakReference<SupportMapFragment>>();

        /// <summary>The shown map of the resumed activity, or null.</summary>
        public static GoogleMap Current => Host.Get(() => Fragments.Select(w => w.TryGetTarget(out var f) ? f : null)
            .LastOrDefault(f => f?.Map != null && f.Activity != null && f.Activity == Host.Resumed && f.IsVisible)?.Map);

        /// <summary>The user taps marker n (0-based, in the order they were added) of the map on screen.</summary>
        public static void TapMarker(int n)
        {
            var map = Current ?? throw new HostException("no map on screen");
            Host.Run(() => map.TapMarker(n >= 0 && n < map.Markers.Count ? map.Markers[n] : throw new HostException("the map has " + map.Markers.Count + " markers")));
        }
    }
}
