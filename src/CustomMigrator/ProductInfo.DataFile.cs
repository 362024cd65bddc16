using System;

namespace Autodesk.AutoCAD.CustomMigrator
{
    public partial class ProductInfo
    {
        /// <summary>
        /// Takes over the product facts recorded in the settings package's data file.
        /// </summary>
        public void PostProcessDataFile()
        {
            throw new NotImplementedException();
        }
    }
}
