using System;
using System.Collections;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using DeviceMan.Config;
using Xunit;

namespace DeviceMan.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void FileSortInItsThreeOrders()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sort" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string n in new[] { "c.cfg", "b.txt", "A.db3" })
            {
                File.WriteAllText(Path.Combine(dir, n), n);
                Thread.Sleep(20);
            }
            Func<SortOption, string> sorted = o =>
            {
                FileInfo[] files = new DirectoryInfo(dir).GetFiles();
                Array.Sort(files, new FileSort(o));
                return string.Join(" ", files.Select(f => f.Name));
            };
            Assert.Equal("A.db3 b.txt c.cfg", sorted(SortOption.FileName));
            Assert.Equal("c.cfg A.db3 b.txt", sorted(SortOption.Extension));
            Assert.Equal("c.cfg b.txt A.db3", sorted(SortOption.CreationTime));
            Directory.Delete(dir, true);
        }

        const string OlderSchema =
            "create table Device (Id TEXT, Name TEXT);" +
            "create table DataType (Id TEXT, Name TEXT, CurrentType INTEGER, EnumIntegerWidth INTEGER, HexSize INTEGER, VStringSize INTEGER, BitStringWidth INTEGER, SmartBitWidth INTEGER);" +
            "create table DataItem (Id TEXT, Name TEXT);" +
            "create table EnumItem (Id TEXT, Name TEXT);" +
            "create table SmartBitItem (Id TEXT, Bit INTEGER);" +
            "create table StructItem (Id TEXT, Name TEXT);" +
            "create table ArrayItem (Id TEXT, ItemType TEXT);" +
            "create table AIData (Id TEXT);" +
            "create table AOData (Id TEXT);";

        static string Snapshot(SQLiteConnection c)
        {
            var cmd = new SQLiteCommand("select group_concat(sql, ';') from (select sql from sqlite_master order by name)", c);
            string schema = (string)cmd.ExecuteScalar();
            var rows = new SQLiteCommand("select count(*) from DataType where Name='Float' and CurrentType=14", c).ExecuteScalar();
            return schema + "|" + rows;
        }

        [Fact]
        public void UpgradeAddsMissingColumnsAndFloatOnce()
        {
            string dir = Path.Combine(Path.GetTempPath(), "upg" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string cs = "Data Source=" + dir + "/Device.db3;Pooling=false";
            using (var c = new SQLiteConnection(cs))
            {
                c.Open();
                new SQLiteCommand(OlderSchema, c).ExecuteNonQuery();
            }

            var help = new SQLiteDBHelp(dir, "/Device.db3");
            help.CheckedSQLiteDB_Column();
            string first;
            using (var c = new SQLiteConnection(cs))
            {
                c.Open();
                first = Snapshot(c);
            }
            foreach (string col in new[] { "PerAIRegCount", "Flag", "Expr", "ReadAccessLevel", "WriteAccessLevel" })
                Assert.Contains(col, first);
            Assert.EndsWith("|1", first);
            Assert.Equal(6, first.Split(new[] { "Flag INTEGER" }, StringSplitOptions.None).Length - 1);

            help.CheckedSQLiteDB_Column();
            using (var c = new SQLiteConnection(cs))
            {
                c.Open();
                Assert.Equal(first, Snapshot(c));
            }
            SQLiteConnection.ClearAllPools();
            Directory.Delete(dir, true);
        }
    }
}
