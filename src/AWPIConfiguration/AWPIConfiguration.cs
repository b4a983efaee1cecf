#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

#endregion

namespace SelvoVan.AWPIConfiguration.AWPIBaseConfiguration
{
  /// <summary>
  /// Properties common to the configuration of every AWPI server and client
  /// </summary>
  [Serializable]
  public class AWPIBaseConfiguration
  {
    private string name;

    private Guid uniqueId = Guid.NewGuid();

    private string objectLibraryDirectory;

    private string password;

    #region Public Accessors

    [XmlElement("name")]
    public string Name
    {
      get { return this.name; }

      set { this.name = value; }
    }

    [XmlElement("uniqueId")]
    public Guid UniqueId
    {
      get { return this.uniqueId; }

      set { this.uniqueId = value; }
    }

    [XmlElement("objectLibraryDirectory")]
    public string ObjectLibraryDirectory
    {
      get { return this.objectLibraryDirectory; }

      set { this.objectLibraryDirectory = value; }
    }

    [XmlElement("password")]
    public string Password
    {
      get { return this.password; }

      set { this.password = value; }
    }

    #endregion

    public virtual void DeletePasswords()
    {
      this.password = null;
    }

    /// <summary>
    /// A memberwise copy, so a plug-in's subclass clones as its own type
    /// </summary>
    public virtual object Clone()
    {
      return MemberwiseClone();
    }
  }
}

namespace SelvoVan.AWPIConfiguration.AWPIServerConfiguration
{
  /// <summary>
  /// Base of the configuration of an AWPI server that a plug-in brings
  /// </summary>
  [Serializable]
  public class AWPIServerConfiguration : AWPIBaseConfiguration.AWPIBaseConfiguration
  {
  }
}

namespace SelvoVan.AWPIConfiguration.AWPIClientConfiguration
{
  /// <summary>
  /// Base of the configuration of an AWPI client that a plug-in brings
  /// </summary>
  [Serializable]
  public class AWPIClientConfiguration : AWPIBaseConfiguration.AWPIBaseConfiguration
  {
  }
}

namespace SelvoVan.AWPIConfiguration.AWPICommonConfiguration
{
  /// <summary>
  /// Finds the AWPI configuration types that plug-in assemblies bring
  /// </summary>
  public static class AWPIConfigurationDiscovery
  {
    /// <summary>
    /// Returns every public, non-abstract type deriving from AWPIBaseConfiguration in the .NET
    /// assemblies of the directory; a file that is no .NET assembly is passed over.
    /// </summary>
    public static List<Type> FindAWPIConfigurationObjects(string directory)
    {
      List<Type> types = new List<Type>();

      foreach (string file in Directory.GetFiles(directory, "*.dll"))
      {
        Assembly assembly;

        try
        {
          assembly = Assembly.LoadFrom(file);
        }
        catch (BadImageFormatException)
        {
          continue;
        }

        foreach (Type type in assembly.GetExportedTypes())
        {
          if (!type.IsAbstract && type.IsSubclassOf(typeof(AWPIBaseConfiguration.AWPIBaseConfiguration)))
            types.Add(type);
        }
      }

      return types;
    }
  }
}
