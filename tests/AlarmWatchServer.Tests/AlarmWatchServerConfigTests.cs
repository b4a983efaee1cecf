/*
 * xUnit tests of AlarmWatchServerConfig, each starting from NewConfig on a temporary path. They
 * cover a save and reopen round trip, lookups by name and id, removal, the logged string and
 * cloning. The plug-in subclasses declared here are expected to come back from the file as their
 * own types.
 */
#region

using System;
using System.IO;
using SelvoVan.AEObjects;
using SelvoVan.AlarmWatchServer.AlarmWatchServerConfiguration;
using SelvoVan.AWPIConfiguration.AWPIClientConfiguration;
using SelvoVan.AWPIConfiguration.AWPIServerConfiguration;
using Xunit;

#endregion

namespace SelvoVan.AlarmWatchServer.Tests
{
  /// <summary>
  /// A plug-in's server configuration, found by discovery in the test directory
  /// </summary>
  public class PlugInServerConfiguration : AWPIServerConfiguration
  {
  }

  /// <summary>
  /// The client counterpart of PlugInServerConfiguration; the round trip expects a saved client to
  /// be read back as this type.
  /// </summary>
  public class PlugInClientConfiguration : AWPIClientConfiguration
  {
  }

  public class AlarmWatchServerConfigTests
  {
    /// <summary>
    /// Every password contains "secret", so a test can check that none reaches the logged string.
    /// </summary>
    private static User NewUser(string name)
    {
      User user = new User();
      user.UserName = name;
      user.Password = name + "-secret";
      return user;
    }

    /// <summary>
    /// A configuration holding users alice, Bob and a second ALICE, one plug-in client and one plug-in server
    /// </summary>
    private static AlarmWatchServerConfig NewConfig(string filePath)
    {
      // The path does not exist yet, and the tests expect Open to return an empty configuration
      // whose lists are ready for Add.
      AlarmWatchServerConfig config = AlarmWatchServerConfig.Open(filePath, AppDomain.CurrentDomain.BaseDirectory);
      config.Users.Add(NewUser("alice"));
      config.Users.Add(NewUser("Bob"));
      // This name differs from "alice" only in case, and Lookups expects GetUser("ALICE") to
      // return alice, the earlier entry.
      config.Users.Add(NewUser("ALICE"));
      PlugInClientConfiguration client = new PlugInClientConfiguration();
      client.Name = "client";
      client.Password = "client-secret";
      config.AWPIClients.Add(client);
      PlugInServerConfiguration server = new PlugInServerConfiguration();
      server.Name = "server";
      server.Password = "server-secret";
      config.AWPIServers.Add(server);
      return config;
    }

    private static string TempPath()
    {
      // A random Guid name keeps separate runs apart; nothing is written until Save.
      return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
    }

    [Fact]
    public void OpenMissingFileSaveAndOpenAgain()
    {
      string path = TempPath();
      try
      {
        // Save writes to the path given to Open, so the second Open reads back what NewConfig
        // built.
        NewConfig(path).Save();

        AlarmWatchServerConfig config = AlarmWatchServerConfig.Open(path, AppDomain.CurrentDomain.BaseDirectory);

        Assert.Equal(path, config.FilePath);
        // Order is kept, and so are both names that differ only in case.
        Assert.Equal(new[] { "alice", "Bob", "ALICE" }, config.Users.ConvertAll(u => u.UserName));
        Assert.Equal("alice-secret", config.Users[0].Password);
        Assert.IsType<PlugInClientConfiguration>(Assert.Single(config.AWPIClients));
        PlugInServerConfiguration server = Assert.IsType<PlugInServerConfiguration>(Assert.Single(config.AWPIServers));
        Assert.Equal("server-secret", server.Password);
        // NewConfig never sets this directory; the test expects reopening to fill it with the
        // directory passed to Open.
        Assert.Equal(AppDomain.CurrentDomain.BaseDirectory, server.ObjectLibraryDirectory);
      }
      finally
      {
        // File.Delete does not throw when the file is missing, so cleanup also works if Save
        // failed.
        File.Delete(path);
      }
    }

    [Fact]
    public void Lookups()
    {
      AlarmWatchServerConfig config = NewConfig(TempPath());
      AWPIClientConfiguration client = config.AWPIClients[0];

      Assert.Same(config.Users[0], config.GetUser("ALICE"));
      Assert.Same(config.Users[1], config.GetUser(config.Users[1].UniqueId));
      Assert.Same(client, config.GetClientConfiguration(client.UniqueId));
      Assert.Same(config.AWPIServers[0], config.GetServerConfiguration(config.AWPIServers[0].UniqueId));
      Assert.Null(config.GetUser("carol"));
      Assert.Null(config.GetUser(Guid.NewGuid()));
      // Each lookup searches only its own list, so a server's id gives null here.
      Assert.Null(config.GetClientConfiguration(config.AWPIServers[0].UniqueId));
      Assert.Null(config.GetServerConfiguration(client.UniqueId));

      // The returned copy keeps the id and name but has its password cleared.
      var copy = Assert.Single(config.GetClientConfigurations());
      Assert.NotSame(client, copy);
      Assert.Equal(client.UniqueId, copy.UniqueId);
      Assert.Equal("client", copy.Name);
      Assert.Null(copy.Password);
    }

    [Fact]
    public void RemoveByNameAndById()
    {
      AlarmWatchServerConfig config = NewConfig(TempPath());

      // "Alice" matches "alice" regardless of case, but only the first match is removed, so
      // "ALICE" stays.
      config.Remove("Alice");
      Assert.Equal(new[] { "Bob", "ALICE" }, config.Users.ConvertAll(u => u.UserName));

      // An unknown name or id leaves the lists unchanged and does not throw.
      config.Remove("carol");
      config.Remove(Guid.NewGuid());
      Assert.Equal(2, config.Users.Count);

      // One Remove(Guid) serves servers, clients and users alike.
      config.Remove(config.AWPIServers[0].UniqueId);
      config.Remove(config.AWPIClients[0].UniqueId);
      config.Remove(config.Users[0].UniqueId);
      Assert.Empty(config.AWPIServers);
      Assert.Empty(config.AWPIClients);
      Assert.Equal("ALICE", Assert.Single(config.Users).UserName);
    }

    [Fact]
    public void ConfigurationStringHoldsNoPassword()
    {
      AlarmWatchServerConfig config = NewConfig(TempPath());

      string logged = config.GetConfigurationString();

      Assert.Contains("PlugInServerConfiguration", logged);
      Assert.DoesNotContain("secret", logged);
      // The passwords are blanked only in what is logged, not in the stored objects.
      Assert.Equal("alice-secret", config.Users[0].Password);
      Assert.Equal("client-secret", config.AWPIClients[0].Password);
      Assert.Equal("server-secret", config.AWPIServers[0].Password);
    }

    [Fact]
    public void CloneIsDeep()
    {
      AlarmWatchServerConfig config = NewConfig(TempPath());
      // A null client entry and a null server list are expected to come out as no entry and an
      // empty list.
      config.AWPIClients.Add(null);
      config.AWPIServers = null;

      AlarmWatchServerConfig copy = (AlarmWatchServerConfig)config.Clone();

      Assert.Equal(config.FilePath, copy.FilePath);
      Assert.Empty(copy.AWPIServers);
      Assert.IsType<PlugInClientConfiguration>(Assert.Single(copy.AWPIClients));
      // Each entry is cloned on its own, keeping its type and id.
      Assert.NotSame(config.AWPIClients[0], copy.AWPIClients[0]);
      Assert.NotSame(config.Users[0], copy.Users[0]);
      Assert.Equal(config.Users[0].UniqueId, copy.Users[0].UniqueId);
    }
  }
}
