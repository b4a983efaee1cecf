/*
 * Holds the AlarmWatch server's configuration: AWPI server and client entries, users, an
 * administrative queue index and a modification record, all serialized to XML through the
 * Configuration base class. Open discovers extra AWPI configuration types in a directory and keeps
 * them in a static list shared by every instance. Save and GetConfigurationString pass that list
 * to the serializer, so Open should run first. Lookups and removals lock on the instance and scan
 * the lists in order, matching by name or unique id.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml.Serialization;
using SelvoVan.AEObjects;
using SelvoVan.AWPIConfiguration.AWPIBaseConfiguration;
using SelvoVan.AWPIConfiguration.AWPIClientConfiguration;
using SelvoVan.AWPIConfiguration.AWPIServerConfiguration;
using SelvoVan.AWPIConfiguration.AWPICommonConfiguration;
using SelvoVan.CommonClasses;

#endregion

namespace SelvoVan.AlarmWatchServer.AlarmWatchServerConfiguration
{
  /// <summary>
  /// Provides strongly typed properties relating to the AlarmWatch Server Configuration
  /// </summary>
  [Serializable]
  [XmlRoot("SelvoVan.AlarmServer.Configuration")]
  public class AlarmWatchServerConfig : Configuration, ICloneable, ILoggableConfiguration
  {
    private int administrativeQueueIndex;

    private ModificationRecord modificationRecord;

    /// <summary>
    /// The lists start empty rather than null, but the public setters can replace them with null;
    /// Clone checks for that case.
    /// </summary>
    private List<AWPIServerConfiguration> awpiServers = new List<AWPIServerConfiguration>();

    private List<AWPIClientConfiguration> awpiClients = new List<AWPIClientConfiguration>();

    private List<User> users = new List<User>();

    //store additional helper types to be used by serializer
    private static List<Type> extraTypes = new List<Type>();

    #region Public Accessors

    [XmlElement("administrativeQueueIndex")] 
    public int AdministrativeQueueIndex
    {
      get { return this.administrativeQueueIndex; }

      set { this.administrativeQueueIndex = value; }
    }

    [XmlElement("modificationRecord")]
    public ModificationRecord ModificationRecord
    {
      get { return this.modificationRecord; }

      set { this.modificationRecord = value; }
    }

    [XmlArray("awpiServers")]
    [XmlArrayItem("awpiServer")]
    public List<AWPIServerConfiguration> AWPIServers
    {
      get { return awpiServers; }

      set { awpiServers = value; }
    }

    [XmlArray("awpiClients")]
    [XmlArrayItem("awpiClient")]
    public List<AWPIClientConfiguration> AWPIClients
    {
      get { return awpiClients; }

      set { awpiClients = value; }
    }

    [XmlArray("users")]
    [XmlArrayItem("user")]
    public List<User> Users
    {
      get { return users; }
      set { users = value; }
    }

    #endregion

    #region Constructors

    public AlarmWatchServerConfig()
    {
    }

    public AlarmWatchServerConfig(string filePath)
      : base(filePath)
    {
    }

    #endregion

    /// <summary>
    /// Replaces the static type list on every call, so the directory given by the most recent Open
    /// applies to every instance afterwards.
    /// </summary>
    public static AlarmWatchServerConfig Open(string filePath, string configurationObjectDirectory)
    {
      // The discovered types go into the static extraTypes, which Save and GetConfigurationString
      // read later.
      extraTypes = AWPIConfigurationDiscovery.FindAWPIConfigurationObjects(configurationObjectDirectory);

      Trace.WriteLine("Opening config file");
      AlarmWatchServerConfig config = (AlarmWatchServerConfig)Open(filePath, typeof (AlarmWatchServerConfig), extraTypes.ToArray(), true);
      
      // A null result from the base Open gives a fresh configuration bound to filePath.
      if (config == null)
        config = new AlarmWatchServerConfig(filePath);

      return config;
    }

    public void Save()
    {
      // Runs before serializing so each saved client and server entry records the running
      // application's base directory.
      CorrectObjectLibraryDirectories();

      Save(this.GetType(),extraTypes.ToArray());
    }

    /// <summary>
    /// Overwrites ObjectLibraryDirectory on every client and server, whatever it held before.
    /// </summary>
    private void CorrectObjectLibraryDirectories()
    {
      foreach (AWPIConfiguration.AWPIBaseConfiguration.AWPIBaseConfiguration client in this.awpiClients)
      {
        client.ObjectLibraryDirectory = AppDomain.CurrentDomain.BaseDirectory;
      }

      foreach (AWPIConfiguration.AWPIBaseConfiguration.AWPIBaseConfiguration server in this.awpiServers)
      {
        server.ObjectLibraryDirectory = AppDomain.CurrentDomain.BaseDirectory;
      }
    }

    #region *** CRUD Functions ***

    #region ** Reading Functions **

    /// <summary>
    /// The lock is reentrant for the same thread, so Remove(string) can call this while already
    /// holding it.
    /// </summary>
    public User GetUser(string userName)
    {
      // Lookups and removals lock on this instance.
      lock (this)
      {
        foreach (User user in Users)
        {
          // The comparison ignores case, so "Admin" matches a stored "admin". The first match in
          // list order is returned, and later duplicates are never reached.
          if (string.Compare(userName, user.UserName, true) == 0)
          {
            return user;
          }
        }
      }

      return null;
    }

    public User GetUser(System.Guid uniqueId)
    {
      lock (this)
      {
        foreach (User user in Users)
        {
          // The search returns the first user with this id, or null if none has it.
          if (uniqueId == user.UniqueId)
            return user;
        }
      }

      return null;
    }


    public AWPIClientConfiguration GetClientConfiguration(Guid guid)
    {
      lock (this)
      {
        foreach (AWPIClientConfiguration client in this.awpiClients)
        {
          if (guid == client.UniqueId)
            return client;
        }
      }

      return null;
    }

    public AWPIServerConfiguration GetServerConfiguration(Guid guid)
    {
      lock (this)
      {
        foreach (AWPIServerConfiguration server in this.awpiServers)
        {
          if (guid == server.UniqueId)
            return server;
        }
      }

      return null;
    }

    /// <summary>
    /// Returns a list of all AWPIClients connected to this server (id and name only)
    /// </summary>
    /// <returns></returns>
    public List<AWPIConfiguration.AWPIBaseConfiguration.AWPIBaseConfiguration> GetClientConfigurations()
    {
      // Builds new base objects holding only Name and UniqueId, so callers never receive the
      // stored client entries themselves.
      List<AWPIConfiguration.AWPIBaseConfiguration.AWPIBaseConfiguration> clients = new List<AWPIConfiguration.AWPIBaseConfiguration.AWPIBaseConfiguration>();

      lock (this)
      {
        foreach (AWPIConfiguration.AWPIBaseConfiguration.AWPIBaseConfiguration client in AWPIClients)
        {
          AWPIConfiguration.AWPIBaseConfiguration.AWPIBaseConfiguration newClient = new AWPIConfiguration.AWPIBaseConfiguration.AWPIBaseConfiguration();
          newClient.Name = client.Name;
          newClient.UniqueId = client.UniqueId;
          clients.Add(newClient);
        }
      }

      return clients;
    }

    #endregion

    #region ** Deletion Functions **

    /// <summary>
    /// Removes only the first user whose name matches, ignoring case. No user matching does
    /// nothing.
    /// </summary>
    public void Remove(string name)
    {
      lock (this)
      {
        User user = GetUser(name);

        if (user != null)
          Users.Remove(user);
      }
    }

    // Used to remove Servers, Clients and Users
    public void Remove(System.Guid guid)
    {
      // Attempt to remove AWPIServer, if not attempt to remove AWPIClient, if not try to remove user
      lock (this)
      {
        // Short-circuit order matters: servers are tried first, then clients, then users, and the
        // search stops at the first list holding the id. An id found nowhere is ignored without
        // error.
        if (!RemoveServer(guid) && !RemoveClient(guid)) RemoveUser(guid);
      }
    }

    /// <summary>
    /// Returns true only when a server with the id was found and removed. Remove(Guid) uses this to
    /// decide whether to try the client list next.
    /// </summary>
    private bool RemoveServer(System.Guid uniqueId)
    {
      bool isContained = false;

      AWPIServerConfiguration server = GetServerConfiguration(uniqueId);

      if (server != null)
      {
        isContained = true;
        AWPIServers.Remove(server);
      }

      return isContained;
    }

    /// <summary>
    /// Returns true only when a client with the id was found and removed. If it returns false,
    /// Remove(Guid) goes on to the user list.
    /// </summary>
    private bool RemoveClient(System.Guid uniqueId)
    {
      bool isContained = false;

      AWPIClientConfiguration client = GetClientConfiguration(uniqueId);

      if (client != null)
      {
        isContained = true;
        AWPIClients.Remove(client);
      }

      return isContained;
    }

    private bool RemoveUser(System.Guid uniqueId)
    {
      bool isContained = false;

      User user = GetUser(uniqueId);

      if (user != null)
      {
        isContained = true;
        Users.Remove(user);
      }

      return isContained;
    }

    #endregion

    #endregion

    #region ILoggableConfiguration Members

    /// <summary>
    /// Returns the Serialized object as string
    /// </summary>
    /// <returns></returns>
    public string GetConfigurationString()
    {
      // Passwords are deleted on the clone's entries, not on this instance's own lists, so the
      // configuration being logged keeps them.
      AlarmWatchServerConfig loggedConfig = (AlarmWatchServerConfig)this.Clone();

      //We don't want to log passwords - but we want to see the configurations
      foreach (AWPIServerConfiguration server in loggedConfig.AWPIServers)
      {
        server.DeletePasswords();
      }

      foreach (AWPIClientConfiguration client in loggedConfig.AWPIClients)
      {
        client.DeletePasswords();
      }

      foreach (User user in loggedConfig.Users)
      {
        user.DeletePasswords();
      }

      // Uses this type and the static extra types, as Save does. The resulting bytes are decoded
      // as UTF-8 text.
      byte[] b = loggedConfig.Serialize(this.GetType(), extraTypes.ToArray(), true);
      return Encoding.UTF8.GetString(b);
    }
    #endregion

    #region ICloneable Members

    public object Clone()
    {
      // Built with the parameterless constructor. FilePath, Encrypted, the queue index and the
      // modification record are then copied one by one.
      AlarmWatchServerConfig rVal = new AlarmWatchServerConfig();
      rVal.AdministrativeQueueIndex = this.administrativeQueueIndex;
      rVal.Encrypted = Encrypted;

      // An empty or null FilePath is left unset on the copy.
      if (!string.IsNullOrEmpty(FilePath))
        rVal.FilePath = (string)FilePath.Clone();
      
      if (ModificationRecord != null)
        rVal.ModificationRecord = (ModificationRecord)ModificationRecord.Clone();

      // Fresh lists mean the clone never shares a list with the original. A null source list
      // therefore becomes an empty list in the copy.
      rVal.AWPIClients = new List<AWPIClientConfiguration>();
      rVal.AWPIServers = new List<AWPIServerConfiguration>();
      rVal.Users = new List<User>();

      if (AWPIClients != null)
      {
        foreach (AWPIClientConfiguration client in AWPIClients)
        {
          // Null entries are skipped, so a clone can hold fewer items than the source. For
          // example, clients [A, null, B] clone to [A', B'].
          if (client != null)
            rVal.AWPIClients.Add((AWPIClientConfiguration)client.Clone());
        }
      }
      if (this.AWPIServers != null)
      {
        foreach (AWPIServerConfiguration server in this.AWPIServers)
        {
          if (server != null)
            rVal.AWPIServers.Add((AWPIServerConfiguration)server.Clone());
        }
      }
      if (this.Users != null)
      {
        foreach (User user in this.Users)
        {
          if (user != null)
            rVal.Users.Add((User)user.Clone());
        }
      }

      // Each entry is copied through its own Clone, which is what lets GetConfigurationString
      // delete passwords on the copy's entries.
      return rVal;
    }
    #endregion
  }
}
