#region

using System;
using SelvoVan.AEObjects;
using SelvoVan.AlarmWatchServer.AlarmWatchServerConfiguration;

#endregion

namespace SelvoVan.AlarmWatchServer.Example
{
  /// <summary>
  /// Adds the named users to a configuration file, saves it and prints it as it is logged
  /// </summary>
  public static class Program
  {
    public static void Main(string[] args)
    {
      AlarmWatchServerConfig config = AlarmWatchServerConfig.Open(args[0], AppDomain.CurrentDomain.BaseDirectory);

      for (int i = 1; i < args.Length; i++)
      {
        User existing = config.GetUser(args[i]);

        if (existing != null)
        {
          Console.WriteLine("User " + existing.UserName + " exists");
          continue;
        }

        User user = new User();
        user.UserName = args[i];
        config.Users.Add(user);
        Console.WriteLine("User " + args[i] + " added");
      }

      config.Save();
      Console.WriteLine(config.GetConfigurationString());
    }
  }
}
