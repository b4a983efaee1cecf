/*
 * Holds one user's name, password and unique id, which XML serialization writes as the elements
 * userName, password and uniqueId. Clone makes a memberwise copy, and DeletePasswords clears only
 * the password.
 */
#region

using System;
using System.Xml.Serialization;

#endregion

namespace SelvoVan.AEObjects
{
  /// <summary>
  /// A user of the AlarmWatch Server
  /// </summary>
  [Serializable]
  public class User
  {
    private string userName;

    private string password;

    /// <summary>
    /// Each new instance gets a fresh id; deserialization replaces it with the stored one through
    /// the UniqueId setter.
    /// </summary>
    private Guid uniqueId = Guid.NewGuid();

    #region Public Accessors

    [XmlElement("userName")]
    public string UserName
    {
      get { return this.userName; }

      set { this.userName = value; }
    }

    [XmlElement("password")]
    public string Password
    {
      get { return this.password; }

      set { this.password = value; }
    }

    [XmlElement("uniqueId")]
    public Guid UniqueId
    {
      get { return this.uniqueId; }

      set { this.uniqueId = value; }
    }

    #endregion

    public void DeletePasswords()
    {
      this.password = null;
    }

    public object Clone()
    {
      return MemberwiseClone();
    }
  }
}
