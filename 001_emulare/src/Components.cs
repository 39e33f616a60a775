/*
 * Keeps a process-wide registry of component libraries. Each added or listed DLL is loaded by
 * reflection, its assembly attributes are copied into an AssemblyInfo, and every concrete type
 * implementing IElectronicComponent is instantiated once to learn its title and category. LoadList
 * rebuilds the registry from an XML list in per-user isolated storage, or from DefaultList.xml
 * beside the executable when that list can't be read. SaveList writes the current DLL paths back,
 * relative to the executable. Lookups by title walk the assemblies in list order, the first match
 * wins, and CreateInstance builds fresh components stamped with their DLL, title and version.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Xml;
using System.Reflection;
using System.IO.IsolatedStorage;

namespace emulare
{
    /// <summary>
    /// One discovered component type, holding the sample instance created while scanning plus the
    /// title and category it reported; CreateInstance uses only the stored type to make new
    /// objects.
    /// </summary>
    public class ComponentInfo
    {
        private string _title;

        public string title
        {
            get { return _title; }
            set { _title = value; }
        }

        private Type _type;

        public Type type
        {
            get { return _type; }
            set { _type = value; }
        }

        private string _category;

        public string category
        {
            get { return _category; }
            set { _category = value; }
        }

        private IElectronicComponent _component;

        public IElectronicComponent component
        {
            get { return _component; }
            set { _component = value; }
        }


        public ComponentInfo()
        {

        }


        /// <summary>
        /// Leaves category unset; GetAssemblyInfo uses the parameterless constructor and fills
        /// every field itself.
        /// </summary>
        public ComponentInfo(string title, Type type, IElectronicComponent component)
        {
            this.title = title;
            this.type = type;
            this.component = component;
        }

    }


    public class Components
    {
        /// <summary>
        /// Created eagerly at type initialization, so the isolated store is opened the first time
        /// the class is touched; Instance() hands out this one object.
        /// </summary>
        private static Components _instance = new Components();
        /// <summary>
        /// Order matters: every title lookup scans this list front to back.
        /// </summary>
        List<AssemblyInfo> assemblies = new List<AssemblyInfo>();
        /// <summary>
        /// Name of the list file inside isolated storage; SaveList overwrites it and LoadList reads
        /// it.
        /// </summary>
        private const string fileName = "components.list";
        IsolatedStorageFile isoStore;

        /// <summary>
        /// Raised only after a load or save completes without throwing.
        /// </summary>
        public event EventHandler<EventArgs> ComponentLoaded;
        public event EventHandler<EventArgs> ComponentSaved;

        public static Components Instance()
        {
            return _instance;
        }


        /// <summary>
        /// Loads the DLL with Assembly.LoadFrom, so a missing or invalid file throws out of this
        /// method and no info reaches the caller.
        /// </summary>
        private void GetAssemblyInfo(string dll, out AssemblyInfo info)
        {
            info = new AssemblyInfo();
            info.dll = dll;
            info.assembly = Assembly.LoadFrom(dll);

            object[] attributes;

            // Each descriptive attribute is copied only when exactly one instance is present;
            // otherwise the field keeps the default AssemblyInfo gives it.
            attributes = info.assembly.GetCustomAttributes(
               typeof(AssemblyTitleAttribute), false);
            if (attributes.Length == 1)
            {
                info.title = ((AssemblyTitleAttribute)attributes[0]).Title;
            }

            attributes = info.assembly.GetCustomAttributes(
                typeof(AssemblyCompanyAttribute), false);
            if (attributes.Length == 1)
            {
                info.company = ((AssemblyCompanyAttribute)attributes[0]).Company;
            }

            attributes = info.assembly.GetCustomAttributes(
                typeof(AssemblyCopyrightAttribute), false);
            if (attributes.Length == 1)
            {
                info.copyright = ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }

            attributes = info.assembly.GetCustomAttributes(
               typeof(AssemblyProductAttribute), false);
            if (attributes.Length == 1)
            {
                info.product = ((AssemblyProductAttribute)attributes[0]).Product;
            }

            attributes = info.assembly.GetCustomAttributes(
               typeof(AssemblyTrademarkAttribute), false);
            if (attributes.Length == 1)
            {
                info.tradeMark = ((AssemblyTrademarkAttribute)attributes[0]).Trademark;
            }

            attributes = info.assembly.GetCustomAttributes(
               typeof(AssemblyDescriptionAttribute), false);
            if (attributes.Length == 1)
            {
                info.description = ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
            attributes = info.assembly.GetCustomAttributes(
               typeof(AssemblyFileVersionAttribute), false);
            if (attributes.Length == 1)
            {
                info.version = ((AssemblyFileVersionAttribute)attributes[0]).Version;
            }

            Type[] types = info.assembly.GetTypes();
            foreach (Type type in types)
            {
                // Matched by the interface's full name, so a type only counts if it implements
                // that exact interface name; an abstract type can't be created and is skipped.
                if (!type.IsAbstract && type.GetInterface(typeof(IElectronicComponent).FullName) != null)
                {
                    ComponentInfo component = new ComponentInfo();
                    // Activator.CreateInstance needs a public parameterless constructor; this
                    // throwaway instance exists only to report its title and category.
                    component.component = (IElectronicComponent)Activator.CreateInstance(type);
                    component.title = component.component.GetTitle();
                    component.category = component.component.GetCategory();
                    component.type = type;

                    info.components.Add(component);
                }
            }
        }

        private Components()
        {
            // Scoped to the current user and this assembly, so each user gets a separate
            // components.list.
            isoStore = IsolatedStorageFile.GetStore(
              IsolatedStorageScope.User |
              IsolatedStorageScope.Assembly,
              null, null);
        }

        /// <summary>
        /// Duplicates are detected by exact string comparison of the path, so the same file named
        /// two ways, relative versus absolute or in different case, is loaded twice.
        /// </summary>
        public void Add(string dll)
        {


            bool found = false;
            AssemblyInfo info;
            foreach (AssemblyInfo possible in assemblies)
            {
                if (possible.dll == dll)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                // Any load failure propagates to the caller and leaves the list unchanged.
                GetAssemblyInfo(dll, out info);
                assemblies.Add(info);
            }
        }

        /// <summary>
        /// Removes the first entry whose path matches exactly; the break ends the loop right after
        /// the removal, so the enumerator never advances over the modified list.
        /// </summary>
        public void Remove(string dll)
        {
            foreach (AssemblyInfo possible in assemblies)
            {
                if (possible.dll == dll)
                {
                    assemblies.Remove(possible);
                    break;
                }
            }
        }

        public List<string> GetDLLs()
        {
            List<string> dlls = new List<string>();
            foreach (AssemblyInfo possible in assemblies)
            {
                dlls.Add(possible.dll);
            }
            return dlls;
        }

        /// <summary>
        /// Returns null when no entry has exactly this path.
        /// </summary>
        public AssemblyInfo GetInfo(string dll)
        {
            foreach (AssemblyInfo possible in assemblies)
            {
                if (possible.dll == dll) return (possible);
            }
            return (null);
        }

        public void SaveList()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement xasms = doc.CreateElement("ExternalComponents");
            doc.AppendChild(xasms);

            // Location is the executable's file path, not its directory; it is the base handed to
            // RelativePath.Create for every entry.
            string path;
            try
            {
                Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                path = assembly.Location;
            }
            catch (Exception ex)
            {
                Logger.Add(ex.Message);
                throw;
            }


            foreach (AssemblyInfo assembly in assemblies)
            {
                XmlElement xdll = doc.CreateElement("Component");
                xdll.InnerText = RelativePath.Create(assembly.dll, path);
                xasms.AppendChild(xdll);
            }
            try
            {
                // FileMode.Create replaces any earlier list.
                using (IsolatedStorageFileStream writeStream = new IsolatedStorageFileStream(fileName, FileMode.Create, isoStore))
                    doc.Save(writeStream);
            }
            catch (Exception ex)
            {
                Logger.Add(ex.Message);
                throw;
            }
            if (ComponentSaved != null) ComponentSaved(this, new EventArgs());

        }

        public void LoadList()
        {
            bool loaded;
            XmlDocument doc = new XmlDocument();
            // A null resolver stops loading from fetching external entities or DTDs referenced by
            // the list.
            doc.XmlResolver = null;
            try
            {
                using (IsolatedStorageFileStream readStream = new IsolatedStorageFileStream(fileName, FileMode.Open, isoStore))
                    doc.Load(readStream);
                loaded = true;
            }
            catch
            {
                loaded = false;
            }
            if (!loaded)
            {

                try
                {
                    System.Reflection.Assembly assembly;
                    String path;
                    String config;
                    assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    path = Path.GetDirectoryName(assembly.Location);
                    config = Path.Combine(path, "DefaultList.xml");

                    doc.Load(config);
                }
                catch (Exception ex)
                {
                    Logger.Add(ex.Message);
                    throw;
                }
            }

            // The list is cleared only once a document is in hand, but entries are then appended
            // one at a time, so a DLL that fails midway leaves a partial registry and
            // ComponentLoaded is not raised.
            assemblies.Clear();
            XmlNode xfiles;
            // Each child of the first node is one Component element whose text is a DLL path.
            xfiles = doc.FirstChild.FirstChild;
            while (xfiles != null)
            {
                string path = xfiles.InnerText;
                // A leading dot means relative to the executable, and each leading ..\ climbs one
                // level. With the executable at C:\app\bin\emulare.exe and text ..\lib\x.dll, the
                // loop sets directory to C:\app\bin and path to lib\x.dll, the final
                // GetDirectoryName gives C:\app, and the result is C:\app\lib\x.dll.
                if (path[0] == '.')
                {
                    System.Reflection.Assembly assembly;
                    assembly = System.Reflection.Assembly.GetExecutingAssembly();

                    string directory = assembly.Location;
                    while (path.Substring(0, 3) == @"..\")
                    {
                        directory = Path.GetDirectoryName(directory);
                        path = path.Substring(3);
                    }
                    // Because the walk starts from the file path rather than its directory, one
                    // more step up is needed once the prefixes are consumed; with no ..\ prefix
                    // this just yields the executable's directory.
                    directory = Path.GetDirectoryName(directory);



                    path = Path.Combine(directory, path);
                }
                else
                {
                    // A second character of ':' marks a drive-qualified absolute path, which is
                    // used as is; anything else, such as lib\x.dll, is joined to the executable's
                    // directory.
                    if (path[1] != ':')
                    {
                        System.Reflection.Assembly assembly;
                        assembly = System.Reflection.Assembly.GetExecutingAssembly();

                        string directory = assembly.Location;
                        directory = Path.GetDirectoryName(directory);
                        path = Path.Combine(directory, path);
                    }

                }
                AssemblyInfo info;
                try
                {
                    GetAssemblyInfo(path, out info);
                }
                catch (Exception ex)
                {
                    Logger.Add(ex.Message);
                    throw;
                }
                assemblies.Add(info);
                xfiles = xfiles.NextSibling;
            }
            if (ComponentLoaded != null) ComponentLoaded(this, new EventArgs());

        }

        /// <summary>
        /// Flattens titles across all assemblies in list order; a title found in several DLLs
        /// appears once per DLL.
        /// </summary>
        public List<string> GetTitles()
        {
            List<string> titles = new List<string>();

            foreach (AssemblyInfo info in assemblies)
            {
                foreach (ComponentInfo component in info.components)
                {
                    titles.Add(component.title);
                }
            }
            return (titles);
        }

        /// <summary>
        /// First match wins; returns null for an unknown title.
        /// </summary>
        public string GetCategory(string title)
        {
            foreach (AssemblyInfo info in assemblies)
            {
                foreach (ComponentInfo component in info.components)
                {
                    if (component.title == title)
                    {
                        return (component.category);
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// Creates a new object on each call through the registered type, then stamps it with the
        /// owning DLL path, the requested title and the assembly's file version; returns null when
        /// no component has that title.
        /// </summary>
        public IElectronicComponent CreateInstance(string title)
        {
            foreach (AssemblyInfo info in assemblies)
            {
                foreach (ComponentInfo component in info.components)
                {
                    if (component.title == title)
                    {
                        IElectronicComponent electronicComponent;
                        electronicComponent = (IElectronicComponent)Activator.CreateInstance(component.type);
                        electronicComponent.DLL = info.dll;
                        electronicComponent.Title = title;
                        electronicComponent.Version = info.version;

                        return (electronicComponent);
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// DLLs are compared by file name only, so a library loaded from another directory under
        /// the same name still matches.
        /// </summary>
        public bool HasComponent(string dll, string title)
        {
            foreach (AssemblyInfo info in assemblies)
            {
                if (Path.GetFileName(info.dll) == Path.GetFileName(dll))
                {
                    foreach (ComponentInfo component in info.components)
                    {
                        if (component.title == title)
                        {
                            return (true);
                        }
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Matches the title in whichever loaded DLL provides it.
        /// </summary>
        public bool HasComponent(string title)
        {
            foreach (AssemblyInfo info in assemblies)
            {
                foreach (ComponentInfo component in info.components)
                {
                    if (component.title == title)
                    {
                        return (true);
                    }
                }
            }
            return (false);
        }

    }
}
