/*
 * Loads the assembly named in app settings and instantiates its DataAccess class as the
 * data-access implementation.
 */
using Belrevia.Cms.IDAL;
using System.Reflection;
using System.Configuration;

namespace Belrevia.Cms.DALFactory
{
    public class DALFac
    {
        private static readonly string classpath = ConfigurationManager.AppSettings["BelreviaDAL"];
        public static IDataAccess Create()
        {
            string classname = classpath + ".DataAccess";

            // The setting serves as both assembly name and namespace, so that assembly must define
            // the type <setting>.DataAccess.
            return (IDataAccess)Assembly.Load(classpath).CreateInstance(classname);
        }
    }
}
