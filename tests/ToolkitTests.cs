using AppToolkit;
using setup;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace tests
{
    public class ToolkitTests
    {
        [Fact]
        public void xconfig_loads_every_key()
        {
            var cfg = new xconfig();
            // ndp46=0 gives false; the other keys come back exactly as written.
            cfg.LoadFromText("appid=1\r\ntitle=T\r\nndp46=0\r\nopensxzurl=a\r\nopensxzurlalt=b\r\nappxzurl=c?v=1\r\nappxzurlalt=d\r\npath=/p\r\nname=N\r\nstart=s.exe\r\n");
            Assert.Equal(new[] { "1", "T", "a", "b", "c?v=1", "d", "/p", "N", "s.exe" },
                new[] { cfg.AppID, cfg.Title, cfg.OpensXzUrl, cfg.OpensXzUrlalt, cfg.AppXzUrl, cfg.AppXzUrlalt, cfg.Path, cfg.Name, cfg.Start });
            Assert.False(cfg.NDP46);
            Assert.Throws<IndexOutOfRangeException>(() => cfg.LoadFromText("other=1"));
        }

        [Fact]
        public void resman_reads_deflated_and_gif_resources()
        {
            var setupres = new ResMan(typeof(AppHost).Assembly);
            Assert.Contains("setup.manifest.cfg", setupres.GetNames());
            Assert.StartsWith("appid=", setupres.GetString("setup.manifest.cfg"));

            // Reads resources from the test assembly instead of the setup assembly.
            var res = new ResMan(typeof(ToolkitTests));
            var raw = new MemoryStream();
            res.GetStream("sample.gif").CopyTo(raw);
            var expected = raw.ToArray();
            // GetBytes differs from the raw stream only in its first four bytes, each XORed with a
            // fixed byte.
            expected[0] ^= 0xA1;
            expected[1] ^= 0xB2;
            expected[2] ^= 0xC3;
            expected[3] ^= 0xD4;
            var bytes = res.GetBytes("sample.gif");
            Assert.Equal(expected, bytes);
            // Repeated calls return the same cached array, so callers must not modify it.
            Assert.Same(bytes, res.GetBytes("sample.gif"));
        }

        [Fact]
        public void settings_come_from_app_config_with_defaults()
        {
            Assert.Equal("value", CoreUtilities.ConfigString("name"));
            Assert.Equal("d", CoreUtilities.ConfigString("missing", "d"));
            // A blank setting counts as missing and gives the default.
            Assert.Equal("d", CoreUtilities.ConfigString("blank", "d"));
            Assert.Equal(42, CoreUtilities.cfgint("number"));
            // A value that does not parse as a number falls back to the default.
            Assert.Equal(7, CoreUtilities.cfgint("name", 7));
            Assert.True(CoreUtilities.ConfigBool("flag"));
            Assert.True(CoreUtilities.ConfigBool("blank", true));
            Assert.Equal("Data Source=test", CoreUtilities.ConnectionString("db"));
            // A missing connection string gives an empty string, not null.
            Assert.Equal("", CoreUtilities.ConnectionString("missing"));
            Assert.Equal("value", CoreUtilities.envstr("name"));
            Assert.Equal("d", CoreUtilities.envstr("missing", "d"));
            Assert.True(CoreUtilities.envbool("flag"));
            Assert.False(CoreUtilities.envbool("missing"));
        }

        [Fact]
        public void conversions_and_string_helpers()
        {
            Assert.Equal("5", CoreUtilities.StringOrDefault(5, "d"));
            Assert.Equal("d", CoreUtilities.StringOrDefault(null, "d"));
            Assert.Equal(12, CoreUtilities.IntOrDefault("12", 3));
            // Zero counts as missing, so the default is returned; DecimalOrDefault does the same
            // below.
            Assert.Equal(3, CoreUtilities.IntOrDefault("0", 3));
            Assert.Equal(3, CoreUtilities.IntOrDefault("x", 3));
            // Matching is case-insensitive; whitespace-only input gives the default.
            Assert.True(CoreUtilities.sbool("On"));
            Assert.False(CoreUtilities.sbool("no", true));
            Assert.True(CoreUtilities.sbool(" ", true));
            Assert.Equal(1.5m, CoreUtilities.DecimalOrDefault(1.5m, 2m));
            Assert.Equal(2m, CoreUtilities.DecimalOrDefault("0", 2m));
            Assert.Equal(DayOfWeek.Friday, CoreUtilities.parse<DayOfWeek>("Friday"));
            Assert.True(((string?)null).empty());
            Assert.True(" \t".empty());
            Assert.False("a".empty());
            Assert.Equal("d", "".empty("d"));
            Assert.True("a".valid());
            Assert.Equal("ab", "abc".TakeLeft(2));
            // A string shorter than the requested length comes back whole.
            Assert.Equal("ab", "ab".TakeLeft(5));
            Assert.Equal("bc", "abc".right(2));
            Assert.True("abc".fullmatch("a.c"));
            // The pattern must match the entire string, not just a part of it.
            Assert.False("abcd".fullmatch("a.c"));
            Assert.Equal("a#b#", "a1b2".replace(@"\d", "#"));
            Assert.Equal("a<1>", "a1".replace(@"\d", (Match m) => "<" + m.Value + ">"));
            // Empty pieces are dropped, including the trailing one after the last separator.
            Assert.Equal(new[] { "a", "b" }, "a,,b".split(','));
            Assert.Equal(new[] { "a", "b" }, "a--b--".split("--"));
            var list = new List<string> { "b", "a", "B" };
            list.SortOrdinal();
            // Ordinal order compares code points, so uppercase letters sort before lowercase.
            Assert.Equal(new[] { "B", "a", "b" }, list);
        }

        [Fact]
        public void dotnet_version_falls_back_to_clr()
        {
            Assert.Equal(Environment.Version.Build, CoreUtilities.dotnetrelease);
            Assert.Equal("CLR " + Environment.Version, CoreUtilities.dotnetversion);
        }

        [Fact]
        public void hasflag_and_linq_polyfill()
        {
            Assert.True(EnumExtensions.HasFlag(Logger.loglevel.all, Logger.loglevel.warn));
            // Every bit of the second argument must be set; a partial overlap gives false.
            Assert.False(EnumExtensions.HasFlag(Logger.loglevel.info | Logger.loglevel.warn, Logger.loglevel.info | Logger.loglevel.error));
            Assert.Equal("bc", linq_polyfill.FirstOrDefault(new[] { "a", "bc", "de" }, x => x.Length == 2));
            Assert.Null(linq_polyfill.FirstOrDefault(new[] { "a" }, x => x.Length == 2));
            Assert.True(linq_polyfill.Contains(new List<int> { 1, 2 }, 2));
            // An iterator is not a collection, so Contains has to enumerate it.
            IEnumerable<int> sequence()
            {
                yield return 1;
                yield return 3;
            }
            Assert.True(linq_polyfill.Contains(sequence(), 3));
            Assert.False(linq_polyfill.Contains(sequence(), 4));
        }
    }
}
