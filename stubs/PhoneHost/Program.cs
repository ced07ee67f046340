// Starts the app on the phone platform stand-in, with CampusApi standing in for the campus web
// services, and reads the student's commands, one a line, from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using CampusApi;
using QUAVIVIK;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main()
        {
            string strCampusApi = Environment.GetEnvironmentVariable("CAMPUS_API") ?? "http://127.0.0.1:5080/";
            using CampusApiServer oServer = new CampusApiServer(strCampusApi);
            PhonePlatform oPlatform = new PhonePlatform(strCampusApi);
            Screen oScreen = new Screen(oPlatform, new App());

            // A reader thread, so that work posted to the main thread runs while it waits.
            BlockingCollection<string> oLines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string strLine;
                while ((strLine = Console.ReadLine()) != null)
                    oLines.Add(strLine);
                oLines.CompleteAdding();
            }) { IsBackground = true }.Start();

            string strShown = oScreen.Render();
            Console.Write(strShown);
            while (true)
            {
                oScreen.Settle(x => Console.Write(strShown = x));
                string strCommand;
                while (!oLines.TryTake(out strCommand, 20))
                {
                    if (oLines.IsCompleted)
                        return;
                    if (oPlatform.RunPosted(0))
                    {
                        string strNow = oScreen.Render();
                        if (strNow != strShown)
                            Console.Write(strShown = strNow);
                    }
                }
                if (strCommand.Trim() == "quit")
                    return;
                Console.WriteLine("> " + strCommand);
                string strAnswer = oScreen.Run(strCommand);
                if (strAnswer != null)
                    Console.WriteLine(strAnswer.TrimEnd());
                Console.Write(strShown = oScreen.Render());
            }
        }
    }
}
