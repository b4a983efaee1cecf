#region

using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

#endregion

namespace SelvoVan.CommonClasses
{
  /// <summary>
  /// Base of a configuration that is kept as an XML file
  /// </summary>
  [Serializable]
  public class Configuration
  {
    private string filePath;

    private bool encrypted;

    #region Public Accessors

    [XmlIgnore]
    public string FilePath
    {
      get { return this.filePath; }

      set { this.filePath = value; }
    }

    [XmlElement("encrypted")]
    public bool Encrypted
    {
      get { return this.encrypted; }

      set { this.encrypted = value; }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// The file is named after the type and lies in the application's base directory
    /// </summary>
    public Configuration()
    {
      this.filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GetType().Name + ".xml");
    }

    public Configuration(string filePath)
    {
      this.filePath = filePath;
    }

    #endregion

    /// <summary>
    /// Reads the file as the given type; returns null when the file does not exist and nullIfMissing is set
    /// </summary>
    public static object Open(string filePath, Type type, Type[] extraTypes, bool nullIfMissing)
    {
      if (nullIfMissing && !File.Exists(filePath))
        return null;

      using (FileStream stream = File.OpenRead(filePath))
      {
        Configuration config = (Configuration)new XmlSerializer(type, extraTypes).Deserialize(stream);
        config.FilePath = filePath;
        return config;
      }
    }

    public void Save(Type type, Type[] extraTypes)
    {
      File.WriteAllBytes(this.filePath, Serialize(type, extraTypes, true));
    }

    /// <summary>
    /// Returns this object as XML, UTF-8 without a byte-order mark
    /// </summary>
    public byte[] Serialize(Type type, Type[] extraTypes, bool indent)
    {
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.Encoding = new UTF8Encoding(false);
      settings.Indent = indent;

      using (MemoryStream stream = new MemoryStream())
      {
        using (XmlWriter writer = XmlWriter.Create(stream, settings))
        {
          new XmlSerializer(type, extraTypes).Serialize(writer, this);
        }

        return stream.ToArray();
      }
    }
  }

  /// <summary>
  /// A configuration that can be written to the log
  /// </summary>
  public interface ILoggableConfiguration
  {
    string GetConfigurationString();
  }

  /// <summary>
  /// Record of the changes made to a configuration
  /// </summary>
  [Serializable]
  public class ModificationRecord : ICloneable
  {
    public object Clone()
    {
      return MemberwiseClone();
    }
  }
}
