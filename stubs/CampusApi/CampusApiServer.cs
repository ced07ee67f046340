// Stand-in for the campus web services (campus-app.example, lecture-app.example, rooms.example,
// events-app.example), which cannot be reached here: a small HTTP server on this machine that
// serves the paths the app calls from the data files in data/. Lectures and room bookings are
// dated for the coming weeks from a weekly timetable, the cafeteria days from a weekly menu.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace CampusApi
{
    public class CampusApiServer : IDisposable
    {
        //how many weeks of lectures are dated, starting with the current one
        private const int m_nWeeks = 4;

        private HttpListener m_oListener = new HttpListener();

        //strPrefix such as "http://127.0.0.1:5080/"
        public CampusApiServer(string strPrefix)
        {
            m_oListener.Prefixes.Add(strPrefix);
            m_oListener.Start();
            Task.Run(ServeAsync);
        }

        public void Dispose()
        {
            m_oListener.Close();
        }

        private async Task ServeAsync()
        {
            while (m_oListener.IsListening)
            {
                HttpListenerContext oContext;
                try
                {
                    oContext = await m_oListener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(oContext));
            }
        }

        private static void Handle(HttpListenerContext oContext)
        {
            string strJson = Answer(oContext.Request.Url.AbsolutePath);
            oContext.Response.StatusCode = strJson == null ? 404 : 200;
            oContext.Response.ContentType = "application/json; charset=utf-8";
            byte[] oBody = Encoding.UTF8.GetBytes(strJson ?? "{}");
            oContext.Response.OutputStream.Write(oBody, 0, oBody.Length);
            oContext.Response.Close();
        }

        /// <summary>
        /// The JSON answer for a request path, or null for an unknown path or key (404).
        /// </summary>
        public static string Answer(string strPath)
        {
            if (!strPath.StartsWith("/api/v1/"))
                return null;
            string strRest = strPath.Substring("/api/v1/".Length).TrimEnd('/');
            JsonObject oTimetable = Data("timetable.json").AsObject();

            switch (strRest)
            {
                case "timetable/modules/list":
                    return Json(oTimetable.Select(x => x.Key));
                case "rooms/list":
                    return Data("rooms.json").ToJsonString();
                case "cafeteria/menu":
                    return Json(DayPlans());
                case "events":
                    return Data("events.json").ToJsonString();
                case "contactpersons/list":
                    return Json(Persons().Select(x => (string)x["Key"]));
                case "contactpersons/addionalreponsibilities":
                    return Json(Persons().SelectMany(x => x["AdditionalResponsibilites"].AsArray().Select(y => (string)y)).Distinct().OrderBy(x => x));
            }

            string strKey = Key(strRest, "timetable/modules/");
            if (strKey != null)
                return oTimetable.ContainsKey(strKey) ? Json(Lectures(oTimetable[strKey].AsArray())) : null;

            strKey = Key(strRest, "rooms/data/");
            if (strKey != null)
            {
                if (!Data("rooms.json").AsArray().Any(x => (string)x == strKey))
                    return null;
                // A lecture held in two modules at the same time is one booking of the room.
                var oLectures = oTimetable.SelectMany(x => Lectures(x.Value.AsArray())).Where(x => x.Room == strKey);
                return Json(oLectures.GroupBy(x => new { x.Title, x.Begin }).Select(x => x.First())
                    .Select(x => new { Occupation = x.Title, BookedBy = x.Person, Start = x.Begin, End = x.End }));
            }

            strKey = Key(strRest, "contactpersons/person/");
            JsonNode oPerson = strKey == null ? null : Persons().FirstOrDefault(x => (string)x["Key"] == strKey);
            return oPerson?.ToJsonString();
        }

        //the last part of the path if it starts with strPrefix, else null
        private static string Key(string strRest, string strPrefix)
        {
            if (!strRest.StartsWith(strPrefix) || strRest.Length == strPrefix.Length || strRest.IndexOf('/', strPrefix.Length) >= 0)
                return null;
            return Uri.UnescapeDataString(strRest.Substring(strPrefix.Length));
        }

        private class Lecture
        {
            public string Title { get; set; }
            public string Person { get; set; }
            public string Room { get; set; }
            public string Note { get; set; }
            public DateTime Date { get; set; }
            public DateTime Begin { get; set; }
            public DateTime End { get; set; }
        }

        //the weekly entries dated for each of the coming weeks
        private static IEnumerable<Lecture> Lectures(JsonArray oWeekly)
        {
            for (int nWeek = 0; nWeek < m_nWeeks; nWeek++)
            {
                foreach (JsonNode oEntry in oWeekly)
                {
                    DateTime oDate = Monday().AddDays(7 * nWeek + (int)oEntry["Day"] - 1);
                    yield return new Lecture
                    {
                        Title = (string)oEntry["Title"],
                        Person = (string)oEntry["Person"],
                        Room = (string)oEntry["Room"],
                        Note = (string)oEntry["Note"],
                        Date = oDate,
                        Begin = oDate + TimeSpan.Parse((string)oEntry["Begin"]),
                        End = oDate + TimeSpan.Parse((string)oEntry["End"])
                    };
                }
            }
        }

        private static string Json(object oValue)
        {
            return JsonSerializer.Serialize(oValue);
        }

        private static JsonNode Data(string strFile)
        {
            using (Stream oStream = typeof(CampusApiServer).Assembly.GetManifestResourceStream(strFile))
                return JsonNode.Parse(oStream);
        }

        private static IEnumerable<JsonNode> Persons()
        {
            return Data("contactpersons.json").AsArray();
        }

        //Monday of the current week
        private static DateTime Monday()
        {
            return DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
        }

        private static IEnumerable<object> DayPlans()
        {
            JsonObject oMenu = Data("menu.json").AsObject();
            // The weekdays of the current and the next two weeks, in date order.
            for (int nDay = 0; nDay < 21; nDay++)
            {
                DateTime oDate = Monday().AddDays(nDay);
                string strWeekday = ((int)oDate.DayOfWeek).ToString();
                if (oMenu.ContainsKey(strWeekday))
                    yield return new { Date = oDate, Dishes = oMenu[strWeekday] };
            }
        }
    }
}
