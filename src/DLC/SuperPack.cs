/*
 * Holds the id-to-hash table used by DLC.Check, either read from XML through XmlSerializer or
 * built from records. CreateFromXML sets the reader's resolver to null so nothing external is
 * resolved while parsing, and both factories log every record once built. GetHashById returns the
 * hash of the first record with a matching id, or null if there is none; a null hash makes
 * AssetBundlePack run a full check.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace DLC
{
    public class SuperPack
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("DLC.SuperPack");
            }
        }

        public class Record
        {
            public string Id;
            public string Hash;
        }

        /// <summary>
        /// The public field and the parameterless constructor let XmlSerializer read and write the
        /// records.
        /// </summary>
        public List<Record> Records = new List<Record>();

        public SuperPack()
        {}

        /// <summary>
        /// Returns a new instance on each access, so one holder's changes never reach another.
        /// </summary>
        public static SuperPack Empty
        {
            get { return new SuperPack(); }
        }

        public static SuperPack CreateFrom(IEnumerable<Record> records)
        {
            var superPack = new SuperPack();
            foreach (var record in records)
            {
                superPack.Records.Add(record);
            }
            superPack.LogRecords();
            return superPack;
        }

        public static SuperPack CreateFromXML(Stream stream)
        {
            var serializer = new XmlSerializer(typeof(SuperPack));
            var settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            SuperPack superPack;
            using (var reader = XmlReader.Create(stream, settings))
            {
                superPack = serializer.Deserialize(reader) as SuperPack;
            }
            superPack.LogRecords();
            return superPack;
        }

        public void SaveToXML(Stream stream)
        {
            var serializer = new XmlSerializer(typeof(SuperPack));
            serializer.Serialize(stream, this);
        }

        public string GetHashById(string id)
        {
            var record = Records.Find(r => r.Id == id);
            return record != null ? record.Hash : null;
        }

        private void LogRecords()
        {
            var info = "Records:\n";
            foreach (var record in Records)
            {
                info += string.Format("{0} <-> {1}\n", record.Hash, record.Id);
            }
            Logger.Info(info);
        }
    }
}
