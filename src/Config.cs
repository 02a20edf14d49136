/*
 * Holds the steering settings as public fields and moves them to and from an XML file with
 * XmlSerializer. The constructor supplies the defaults. Deserialization starts from a new
 * instance, so any field missing from a file keeps its default. Write and CreateFromFile close
 * their stream whether they succeed or fail, and pass any error on to the caller.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace vJoySteering
{
    [XmlRoot("Config", IsNullable = true)]
    public class Config
    {
        public int Controller;
        public double SteeringGamma;
        public double SteeringLockLimit;
        public double SteeringDeadzone;
        public Boolean ShowOutput;

        /// <summary>
        /// Controller is one-based (1 to 4). The other defaults leave the stick curve linear and
        /// unlimited, with no deadzone.
        /// </summary>
        public Config()
        {
            Controller = 1;
            SteeringGamma = 1.0;
            SteeringLockLimit = 1.0;
            SteeringDeadzone = 0.0;
            ShowOutput = true;
        }
        
        public void Write(String filename)
        {
            StreamWriter fs = new StreamWriter(filename);
            XmlSerializer serializer = new XmlSerializer(typeof(Config));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            XmlWriter xmlWriter = XmlWriter.Create(fs, settings);
            try
            {
                serializer.Serialize(xmlWriter, this);
            }
            catch (Exception)
            {
                fs.Close();
                throw;
            }
            fs.Close();
        }

        public static Config CreateFromFile(String filename)
        {
            Config result = null;
            XmlSerializer serializer = new XmlSerializer(typeof(Config));
            XmlReader reader = XmlReader.Create(filename);
            try
            {
                result = (Config)serializer.Deserialize(reader);
            }
            catch (Exception)
            {
                reader.Close();
                throw;
            }
            reader.Close();
            return result;
        }
    }
}
