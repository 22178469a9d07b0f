/*
 * Resolves assemblies the runtime cannot find by searching directories that callers register. The
 * static constructor hooks AssemblyResolverCallback into the current AppDomain's AssemblyResolve
 * event. AddResolverContext registers a subdirectory, with an optional whitelist, under the path
 * returned by CVPIWrapper.getRegistryValueFromSection("Base", "dBASEHOME", ""). On each resolve
 * request the callback tries the contexts in registration order and returns the first assembly
 * loaded. Failures are logged and turned into null, so no exception reaches the runtime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace RalroNix
{
    public class AssemblyResolver
    {
        /// <summary>
        /// Runs once, before the first use of any static member, so the first call to
        /// AddResolverContext is enough to install the handler. The logger and list are created
        /// before subscribing because the handler uses both.
        /// </summary>
        static AssemblyResolver()
        {
            m_logger = new EvDebugWrapperNative("", "", 0);
            contextList = new List<AssemblyResolverContext>();
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolverCallback);
        }

        /// <summary>
        /// Returns true whether the context was added or a context with that directory name already
        /// existed; in that case the new whitelist is ignored. Returns false only on an exception,
        /// for example a null name.
        /// </summary>
        public static bool AddResolverContext(string depsSubDirName, List<string> whiteList = null)
        {
            var logPrefix = nameof(AddResolverContext);

            try
            {
                // The duplicate check and the add run under one lock, so two concurrent calls with
                // the same name cannot both add a context.
                lock (contextList)
                {
                    if (!contextList.Any(context => context.DepsDirInfo.Name.ToLower() == depsSubDirName.ToLower()))
                    {
                        m_logger.Debug(logPrefix, "Adding assembly resolver context for subdir [{0}], whitelist size = [{1}]", depsSubDirName, whiteList?.Count ?? 0);

                        var context = new AssemblyResolverContext(depsSubDirName, whiteList);
                        contextList.Add(context);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                m_logger.Error(logPrefix, "Exception - [{0}]", e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Returning null lets the runtime report its normal load failure. Contexts registered
        /// earlier take priority.
        /// </summary>
        public static Assembly AssemblyResolverCallback(object sender, ResolveEventArgs args)
        {
            Assembly resolvedAssembly = null;
            try
            {
                // Can't use linq over an enumerator that may change beneath us and is not thread safe
                lock (contextList)
                {
                    foreach (var context in contextList)
                    {
                        // Loading runs while the lock is held, so another thread adding a context
                        // waits until this resolve finishes.
                        resolvedAssembly = AssemblyContextResolver(context, sender, args);
                        if (resolvedAssembly != null)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_logger.Error(nameof(AssemblyResolverCallback), "Exception - [{0}]", e.ToString());
            }
            return resolvedAssembly;
        }

        /// <summary>
        /// Returns null when the directory is missing, the file is not whitelisted or not present,
        /// or the on-disk version is lower than requested. A higher on-disk version is still
        /// loaded.
        /// </summary>
        private static Assembly AssemblyContextResolver(AssemblyResolverContext context, object sender, ResolveEventArgs args)
        {
            var logPrefix = nameof(AssemblyContextResolver);

            try
            {
                if (context == null)
                {
                    return null;
                }

                if (!context.DepsDirInfo.Exists)
                {
                    m_logger.DebugLvl(logPrefix, LogLevel.LOG_DEBUG_LOW, "Skipping context for directory [{0}] because it does not exist", context.DepsDirInfo.FullName);
                    return null;
                }

                // resolvers can't destruct the incoming string to get the assembly name
                // they have to strip off all commas after the assembly name, but before the dll extension
                var shortName = args.Name.Contains(",") ? args.Name.Substring(0, args.Name.IndexOf(',')) : args.Name;
                shortName += ".dll";

                // user included a white list
                if (context.ResolverWhiteList != null && !context.ResolverWhiteList.Contains(shortName, StringComparer.OrdinalIgnoreCase))
                {
                    m_logger.DebugLvl(logPrefix, LogLevel.LOG_DEBUG_LOW, "Assembly file [{0}] is not on the white list for directory [{1}]", shortName, context.DepsDirInfo.FullName);
                    return null;
                }

                // Only the top level of the directory is searched, not its subdirectories.
                if (context.DepsDirInfo.EnumerateFiles(shortName, SearchOption.TopDirectoryOnly).Count().Equals(0))
                {
                    m_logger.DebugLvl(logPrefix, LogLevel.LOG_DEBUG_LOW, "Assembly file [{0}] is not in directory [{1}]", shortName, context.DepsDirInfo.FullName);
                    return null;
                }

                var resolvedPath = Path.Combine(context.DepsDirInfo.FullName, shortName);
                m_logger.DebugLvl(logPrefix, LogLevel.LOG_DEBUG_LOW, "Attempting to resolve assembly [{0}] from [{1}]", args.Name, resolvedPath);

                // Compare the versions in the DLL directly because Assembly.LoadFrom will just return the already loaded assembly.
                var resolvedAssemblyName = AssemblyName.GetAssemblyName(resolvedPath);
                var requestedAssemblyName = new AssemblyName(args.Name);

                // resolvers using AssemblyName can just pass null for version when they ant latest
                if (requestedAssemblyName.Version != null)
                {
                    var requestedVersion = requestedAssemblyName.Version;
                    var resolvedDllVersion = resolvedAssemblyName.Version;

                    if (requestedVersion != resolvedDllVersion)
                    {
                        // This is normally caused by a resolver not passing the correct version for the requested file.
                        if (requestedVersion > resolvedDllVersion)
                        {
                            m_logger.DebugLvl(logPrefix, LogLevel.LOG_DEBUG_LOW, "Could not resolve requested assembly [{0}] from path [{1}] because requested version is greater than on disk DLL version", args.Name, resolvedPath);
                            return null;
                        }
                        else
                        {
                            m_logger.DebugLvl(logPrefix, LogLevel.LOG_DEBUG_LOW, "Requested assembly version [{0}] for assembly [{1}] does not match on disk DLL assembly version [{2}] in DLL [{3}]", requestedVersion.ToString(), requestedAssemblyName.Name, resolvedDllVersion.ToString(), resolvedPath);
                        }
                    }
                }
                m_logger.DebugLvl(logPrefix, LogLevel.LOG_DEBUG_LOW, "Loading assembly [{0}] from [{1}]", resolvedAssemblyName.FullName, resolvedPath);
                return Assembly.LoadFrom(resolvedPath);
            }
            catch (Exception e)
            {
                m_logger.Error(logPrefix, "Resolver failed to load assembly [{0}] from path [{1}]", args.Name, context.DepsDirInfo.FullName);
                m_logger.Error(logPrefix, "Exception - [{0}]", e.ToString());
            }
            return null;
        }

        /// <summary>
        /// The path is built once, at registration. Existence is checked again on every resolve, so
        /// a directory created later is picked up.
        /// </summary>
        private class AssemblyResolverContext
        {
            public AssemblyResolverContext(string depsSubDirName, List<string> whiteList = null)
            {
                var path = Path.Combine(new CVPIWrapper().getRegistryValueFromSection("Base", "dBASEHOME", ""), depsSubDirName);
                DepsDirInfo = new DirectoryInfo(path);

                // The caller's list is stored by reference, so later changes the caller makes to
                // it change the filtering.
                ResolverWhiteList = whiteList;
            }

            public List<string> ResolverWhiteList { get; }

            public DirectoryInfo DepsDirInfo { get; }
        }

        /// <summary>
        /// Also serves as the lock object for every read and write of the context list.
        /// </summary>
        private static List<AssemblyResolverContext> contextList;
        private static EvDebugWrapperNative m_logger;
    }
}
