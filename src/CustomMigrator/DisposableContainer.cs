using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Disposes the objects added to it, the last added first.
    /// </summary>
    public class DisposableContainer : IDisposable
    {
        private List<IDisposable> m_objects = new List<IDisposable>();

        public void AddDisposableObject(IDisposable obj)
        {
            m_objects.Add(obj);
        }

        public void Dispose()
        {
            for (int i = m_objects.Count - 1; i >= 0; i--)
            {
                m_objects[i].Dispose();
            }
            m_objects.Clear();
        }
    }
}
