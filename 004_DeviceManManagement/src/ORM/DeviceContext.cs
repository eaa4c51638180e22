using System.IO;
using NHibernate;
using NHibernate.Cfg;

namespace DeviceMan.ORM.Device
{
    /// <summary>
    /// An open device: its folder name under Devices/ and an NHibernate session factory over its
    /// working copy, Devices/&lt;Name&gt;/Device.db3.tmp, which the user data window reads and writes.
    /// </summary>
    public class DeviceContext
    {
        /// <param name="name">The device folder's name under Devices/.</param>
        /// <param name="dbFile">The database file that Factory maps (the working copy).</param>
        public DeviceContext(string name, string dbFile)
        {
            Name = name;
            Factory = BuildFactory(dbFile);
        }

        public string Name { get; set; }
        public ISessionFactory Factory { get; set; }

        /// <summary>A session factory for SQLite over dbFile, mapping DataType.</summary>
        public static ISessionFactory BuildFactory(string dbFile)
        {
            Configuration cfg = new Configuration();
            cfg.SetProperty(Environment.Dialect, typeof(NHibernate.Dialect.SQLiteDialect).AssemblyQualifiedName);
            cfg.SetProperty(Environment.ConnectionDriver, typeof(NHibernate.Driver.SQLite20Driver).AssemblyQualifiedName);
            cfg.SetProperty(Environment.ConnectionString, "Data Source=" + Path.GetFullPath(dbFile) + ";Pooling=true;FailIfMissing=true");
            cfg.AddResource("DeviceMan.ORM.Device.DataType.hbm.xml", typeof(DataType).Assembly);
            return cfg.BuildSessionFactory();
        }
    }
}
