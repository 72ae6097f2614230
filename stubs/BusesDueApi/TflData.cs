// Replacement of the maker's web API: the stops, routes, addresses and line statuses of data.json and what the
// server works out from them (arrivals, nearest stops, searches, journeys, statuses).
using System.Globalization;
using System.Text.Json;
using BusesDue.DataModel;

namespace BusesDueApi
{
    public record Stop(string Id, int Code, string Name, string Letter, string Towards, double Lat, double Lon, double Dir);
    public record Route(string Name, int Freq, int Hop, string[] Out, string[] In, string[] Disruptions);
    public record Addr(string Name, string Postcode, double Lat, double Lon);
    public record Line(string Id, string Name, Status[] Now, Status[] Weekend);

    public record TflData(decimal BusFare, Stop[] Stops, Route[] Routes, Addr[] Addresses, Line[] Lines)
    {
        public static TflData Load(string path)
        {
            return JsonSerializer.Deserialize<TflData>(File.ReadAllText(path));
        }

        /// <summary>A stop by NaPTAN id or by 5-digit code.</summary>
        public Stop Stop(string id)
        {
            return Stops.FirstOrDefault(x => x.Id == id || x.Code.ToString() == id);
        }

        public BusStop ToBusStop(Stop s)
        {
            var busStop = new BusStop { NaptanId = s.Id, Code = s.Code, Name = s.Name, Letter = s.Letter, Towards = s.Towards, Latitude = s.Lat, Longitude = s.Lon, Direction = s.Dir };
            busStop.BusRouteList.AddRange(Routes.Where(r => r.Out.Contains(s.Id) || r.In.Contains(s.Id)).Select(r => r.Name));
            return busStop;
        }

        public List<BusStop> ToBusStops(string[] ids)
        {
            return ids.Select(id => ToBusStop(Stop(id))).ToList();
        }

        /// <summary>
        /// Each direction's buses leave its first stop every Freq minutes from midnight and take Hop minutes per stop;
        /// a stop gets the buses due within the next 30 minutes. A direction's last stop has none: buses end there.
        /// </summary>
        public List<BusArrival> Arrivals(Stop s, DateTime now)
        {
            var list = new List<BusArrival>();
            double mins = (now - now.Date).TotalMinutes;
            foreach (var r in Routes)
                foreach (var dir in new[] { r.Out, r.In })
                {
                    int i = Array.IndexOf(dir, s.Id);
                    if (i < 0 || i == dir.Length - 1) continue;
                    for (double t = Math.Ceiling((mins - i * r.Hop) / r.Freq) * r.Freq + i * r.Hop; t < mins + 30; t += r.Freq)
                        list.Add(new BusArrival { Route = r.Name, To = Stop(dir[^1]).Name, EstimatedTime = now.Date.AddMinutes(t) });
                }
            return list;
        }

        public List<BusDisruption> Disruptions(Stop s)
        {
            return (from r in Routes
                    from dir in new[] { r.Out, r.In }
                    where dir.Contains(s.Id)
                    from message in r.Disruptions ?? []
                    select new BusDisruption { Route = r.Name, To = Stop(dir[^1]).Name, DisruptionMessage = message }).ToList();
        }

        public static bool Has(string text, string part)
        {
            return !string.IsNullOrWhiteSpace(part) && text.Contains(part.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Addresses whose name holds the text or whose postcode starts with it, spaces ignored.</summary>
        public IEnumerable<Addr> FindAddresses(string text)
        {
            string postcode = (text ?? "").Replace(" ", "");
            return Addresses.Where(a => Has(a.Name, text) || postcode.Length > 0 && a.Postcode.Replace(" ", "").StartsWith(postcode, StringComparison.OrdinalIgnoreCase));
        }

        public SearchResult Result(Stop s, object value)
        {
            return new SearchResult($"{s.Name} ({s.Letter}) towards {s.Towards}", value, s.Lat, s.Lon);
        }

        public static SearchResult Result(Addr a)
        {
            return new SearchResult($"{a.Name}, {a.Postcode}", string.Create(CultureInfo.InvariantCulture, $"{a.Lat},{a.Lon}"), a.Lat, a.Lon);
        }

        /// <summary>A journey end as latitude and longitude: a stop ("stop"), else a "lat,lon" text or an address.</summary>
        public double[] Locate(string type, string id)
        {
            if (type == "stop") return Stop(id) is { } s ? new[] { s.Lat, s.Lon } : null;
            var parts = (id ?? "").Split(',');
            if (parts.Length == 2 && double.TryParse(parts[0], CultureInfo.InvariantCulture, out var lat) && double.TryParse(parts[1], CultureInfo.InvariantCulture, out var lon))
                return new[] { lat, lon };
            return FindAddresses(id).Select(a => new[] { a.Lat, a.Lon }).FirstOrDefault();
        }

        /// <summary>
        /// On the route direction whose stops nearest the two places come in travel order with the least walk, the
        /// next three buses departing at or after the time, or the last three arriving by it.
        /// </summary>
        public List<Journey> Journeys(double[] origin, double[] destination, bool isDeparting, DateTime when)
        {
            var leg = (from r in Routes
                       from dir in new[] { r.Out, r.In }
                       let i = Nearest(dir, origin)
                       let j = Nearest(dir, destination)
                       where i < j
                       orderby Km(Stop(dir[i]), origin) + Km(Stop(dir[j]), destination)
                       select (r, dir, i, j)).FirstOrDefault();
            if (leg.r == null) return new List<Journey>();
            var (route, stops, a, b) = leg;
            double mins = (when - when.Date).TotalMinutes;
            double first = isDeparting ? Math.Ceiling((mins - a * route.Hop) / route.Freq) : Math.Floor((mins - b * route.Hop) / route.Freq) - 2;
            return Enumerable.Range(0, 3).Select(n =>
            {
                var start = when.Date.AddMinutes((first + n) * route.Freq);
                DateTime depart = start.AddMinutes(a * route.Hop), arrive = start.AddMinutes(b * route.Hop);
                string towards = Stop(stops[^1]).Name;
                var journey = new Journey { Duration = (arrive - depart).ToString(@"hh\:mm"), FareCost = string.Create(CultureInfo.InvariantCulture, $"£{BusFare:0.00}") };
                journey.JourneyParts.Add(new JourneyPart
                {
                    From = Point(stops[a], depart),
                    To = Point(stops[b], arrive),
                    Duration = $"{(arrive - depart).TotalMinutes} mins",
                    Description = $"Bus {route.Name} towards {towards}",
                    // MOTType is the leg's kind as the app's MotIdToImagePathConverter reads it (7: bus);
                    // MOT_Type is the mode id of the request (5: bus).
                    MOTType = 7,
                    MOT_Type = 5,
                    MOTName = route.Name,
                    MOTDestination = towards
                });
                return journey;
            }).ToList();
        }

        private JPPoint Point(string id, DateTime time)
        {
            var s = Stop(id);
            return new JPPoint { Name = s.Name, PlatformName = $"Stop {s.Letter}", Time = time.ToString("HH:mm"), PointId = s.Id };
        }

        private int Nearest(string[] dir, double[] place)
        {
            return Array.IndexOf(dir, dir.MinBy(id => Km(Stop(id), place)));
        }

        private static double Km(Stop s, double[] place)
        {
            return Km(s.Lat, s.Lon, place[0], place[1]);
        }

        public static double Km(double lat1, double lon1, double lat2, double lon2)
        {
            double r = Math.PI / 180, dLat = (lat2 - lat1) * r, dLon = (lon2 - lon1) * r;
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 12742 * Math.Asin(Math.Sqrt(h));
        }

        /// <summary>Tube lines under "Tube"; a line with no status listed for now or the weekend has Good Service.</summary>
        public Dictionary<string, List<LineStatus>> LineStatuses(bool weekend)
        {
            return new Dictionary<string, List<LineStatus>>
            {
                ["Tube"] = Lines.Select(l => new LineStatus { Id = l.Id, Name = l.Name, Statuses = ((weekend ? l.Weekend : l.Now) ?? [new Status { Description = "Good Service" }]).ToList() }).ToList()
            };
        }
    }
}
