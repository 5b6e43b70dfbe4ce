/*
 * Prints the application data folder, then plays six service start-up steps and reads each one
 * back the way setup would, printing its progress range and task. After that it clears the
 * progress and round-trips a string dictionary through XmlSerializer, including a null value, and
 * prints what comes back.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Intel.Utilities;

namespace Example
{
    // Uses Intel.Utilities as the XTU service and its setup do.
    static class Program
    {
        static void Main()
        {
            Console.WriteLine("Application data folder: {0}", DirectoryLookup.ApplicationDirectory());

            // The service reports each start-up step; setup reads it back.
            for (int step = 0; step < 6; step++)
            {
                // Passing true only on the first pass starts the sequence; each later false call
                // moves to the next step.
                XtuServiceLaunchProgress.UpdateProgressInfo(step == 0);
                XtuServiceLaunchProgress.ProgressInfo info = XtuServiceLaunchProgress.GetProgressInfo();
                // The {0,3} alignment pads each bound to three characters, so 25 and 100 print as
                // " 25" and "100" and the columns line up.
                Console.WriteLine("{0,3}% to {1,3}%: {2}", info.MinProgress, info.MaxProgress, info.InitTask);
            }
            XtuServiceLaunchProgress.ClearProgressInfo();

            SerializableDictionaryTValueClass<string, string> settings = new SerializableDictionaryTValueClass<string, string>();
            settings.Add("Profile", "Default");
            // This dictionary type allows a class-typed value to be null, and the null has to
            // survive the round trip.
            settings.Add("Comment", null);
            XmlSerializer serializer = new XmlSerializer(settings.GetType());
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, settings);
            SerializableDictionaryTValueClass<string, string> back = (SerializableDictionaryTValueClass<string, string>)serializer.Deserialize(new StringReader(xml.ToString()));
            foreach (var pair in back)
            {
                // The ?? is needed because the Comment entry comes back as null.
                Console.WriteLine("{0} = {1}", pair.Key, pair.Value ?? "(null)");
            }
        }
    }
}
