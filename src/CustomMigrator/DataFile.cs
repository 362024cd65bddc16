using System;
using System.Collections.Specialized;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// The migration data file of a settings package: product facts, source variables,
    /// culture, loose files and material libraries.
    /// </summary>
    public class DataFile
    {
        public DataFile(string fileName)
        {
            throw new NotImplementedException();
        }

        public string FileName { get; private set; }

        /// <summary>
        /// The culture name the package was exported under.
        /// </summary>
        public string Culture { get; private set; }

        public StringCollection LooseFiles { get; private set; }

        public StringCollection MaterialLibraryFiles { get; private set; }

        public void SetProductInfo(ProductInfo product)
        {
            throw new NotImplementedException();
        }

        public void SetSourceVariables(EnvVars envVars)
        {
            throw new NotImplementedException();
        }

        public void Save()
        {
            throw new NotImplementedException();
        }
    }
}
