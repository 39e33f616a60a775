using System.Collections.Generic;
using System.Reflection;

namespace emulare
{
    public class AssemblyInfo
    {
        public List<ComponentInfo> components;
        public string dll { get; set; }
        public string title { get; set; }
        public string company { get; set; }
        public string copyright { get; set; }
        public string product { get; set; }
        public string tradeMark { get; set; }
        public string description { get; set; }
        public string version { get; set; }
        internal Assembly assembly;

        public AssemblyInfo()
        {
            components = new List<ComponentInfo>();
        }
    }
}
