using System;
using System.IO;
using DorbeNix.Common;
using DorbeNix.Interfaces;
using SQLite;
using VelriVel.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(SQLite_Android))]
namespace VelriVel.Droid
{
  /// <summary>
  /// A connection to the app's database, in its personal folder.
  /// </summary>
  public class SQLite_Android : ISQLite
  {
    public SQLiteConnection GetConnection()
    {
      var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
      return new SQLiteConnection(Path.Combine(folder, ConstantList.DatabaseName));
    }
  }
}
