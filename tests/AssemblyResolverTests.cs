/*
 * Writes two real assemblies into a deps folder under a temporary home directory and points the
 * Base section's dBASEHOME at that home. It then checks that a resolver registered for the "deps"
 * folder loads only the listed file, and only for a requested version no higher than the one on
 * disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using RalroNix;
using Xunit;

namespace RalroNix.Tests
{
    public class AssemblyResolverTests
    {
        static void MakeAssembly(string directory, string name, Version version)
        {
            // A persisted builder can save the assembly as a .dll; the one public marker type
            // gives the module some content.
            var builder = new PersistedAssemblyBuilder(new AssemblyName(name) { Version = version }, typeof(object).Assembly);
            builder.DefineDynamicModule(name).DefineType(name + ".Marker", TypeAttributes.Public).CreateType();
            builder.Save(Path.Combine(directory, name + ".dll"));
        }

        [Fact]
        public void LoadsWhiteListedAssembliesFromARegisteredFolder()
        {
            string home = Directory.CreateTempSubdirectory().FullName;
            string deps = Directory.CreateDirectory(Path.Combine(home, "deps")).FullName;
            // The GUID suffix keeps the names unique, so no assembly loaded earlier in the process
            // can answer these requests.
            string listed = "Listed" + Guid.NewGuid().ToString("N");
            string unlisted = "Unlisted" + Guid.NewGuid().ToString("N");
            MakeAssembly(deps, listed, new Version(1, 2, 0, 0));
            MakeAssembly(deps, unlisted, new Version(1, 0, 0, 0));
            NativeSettings.Write("[Base]", "dBASEHOME=" + home);

            Assert.True(AssemblyResolver.AddResolverContext("deps", new List<string> { listed + ".dll" }));

            Assert.Throws<FileNotFoundException>(() => Assembly.Load(listed + ", Version=2.0.0.0"));
            Assert.Throws<FileNotFoundException>(() => Assembly.Load(unlisted));
            Assert.Equal(Path.Combine(deps, listed + ".dll"), Assembly.Load(listed + ", Version=1.0.0.0").Location);
        }
    }
}
