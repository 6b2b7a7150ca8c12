/*
 * Builds a MEF container from the calling and executing assemblies, plus the DLLs in an AddIns
 * folder under the current directory and in each of its immediate subfolders. It then registers
 * the container as an export of itself so that parts can import it.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Automation.Foundation
{
    public class Assemblies
    {
        private const string addInsDirectory = "AddIns";

        public static CompositionContainer Compose()
        {
            System.AppDomain.CurrentDomain.SetShadowCopyFiles();
            AggregateCatalog catalog = new AggregateCatalog();
            catalog.Catalogs.Add(new AssemblyCatalog(Assembly.GetCallingAssembly()));
            catalog.Catalogs.Add(new AssemblyCatalog(Assembly.GetExecutingAssembly()));
            foreach (string dir in GetDirectories(addInsDirectory))
            {
                catalog.Catalogs.Add(new DirectoryCatalog(dir));
            }
            var container = new CompositionContainer(catalog);
            CompositionBatch batch = new CompositionBatch();
            // Lets parts such as Task receive this same container through an importing
            // constructor.
            batch.AddExportedValue(container);
            container.Compose(batch);
            return container;
        }

        private static List<string> GetDirectories(string directory)
        {
            List<string> directories = new List<string>();
            string allDir = Path.Combine(System.Environment.CurrentDirectory, directory);
            // If AddIns is absent, the list is empty and only the two assembly catalogs are used.
            // Subfolders are searched one level deep: AddIns with subfolders A and B gives
            // catalogs for A, then B, then AddIns itself.
            if (!Directory.Exists(allDir)) return directories;
            directories = Directory.GetDirectories(allDir).ToList();
            //add the AddIns directory itself
            directories.Add(allDir);
            return directories;
        }
    }
}
