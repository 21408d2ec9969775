/*
 * Builds a MEF container from the assemblies in one directory and hands out instances of exported
 * plugin types, optionally keeping only plugins whose Name is in a given list. Load must run
 * before GetExportedValues for anything to be found; until then, or when the directory is missing,
 * the container is empty.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using RALNOZA.QTMInterface;

namespace RALNOZA.QSPRSchedulerWrapper
{
    public class MefPluginLoader
    {
        CompositionContainer typeContainer = new CompositionContainer();

        public void Load(string directoryPath)
        {
            // A missing directory leaves the current container untouched, whether that is the
            // initial empty one or one built by an earlier Load.
            if (Directory.Exists(directoryPath))
            {
                AggregateCatalog catalog = new AggregateCatalog();
                catalog.Catalogs.Add(new DirectoryCatalog(directoryPath));
                typeContainer = new CompositionContainer(catalog);
            }    
        }

        public IEnumerable<T> GetExportedValues<T>(List<string> pluginNamesToLoad = null)
        {
            var exportedValues = new List<T>();
            var exports = typeContainer.GetExports<T>();

            foreach (var export in exports)
            {
                // An exception for one export is swallowed, so the remaining exports are still
                // tried.
                try
                {
                    exportedValues.Add(export.Value);
                    // With a name list, an export whose Name is not in it is taken back out,
                    // released from the container and disposed; a null list keeps every export.
                    if (pluginNamesToLoad != null)
                    {
                        var basePlugin = export.Value as BasePlugin;
                        if (!pluginNamesToLoad.Contains(basePlugin.Name))
                        {
                            exportedValues.Remove(export.Value);
                            typeContainer.ReleaseExport<T>(export);
                            basePlugin.Dispose();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return exportedValues;
        }

        public void ReleaseExport<T>(T export)
        {   
        }
    }
}
