/*
 * Detects the platform by searching SystemInfo.operatingSystem for each enum name in order, and
 * caches the first match in a static field shared by all callers.
 */
using System;
using UnityEngine;

namespace WebProtocol.ToServer
{
    public class OperationSystem
    {
        private static OperationSystem.Type _currentType = OperationSystem.Type.Unknown;

        public OperationSystem()
        {
        }

        public static OperationSystem.Type GetOperationSystemType()
        {
            // A cached Unknown does not count as a result, so on a system that matches no name the
            // search runs again on every call.
            if (_currentType != OperationSystem.Type.Unknown)
            {
                return _currentType;
            }

            // Names are tried from Unknown to Mac, and the first one found as a substring wins.
            // MAX is never returned.
            for (int i = 0; i < (int)OperationSystem.Type.MAX; ++i)
            {
                if (SystemInfo.operatingSystem.IndexOf(((OperationSystem.Type)i).ToString()) != -1)
                {
                    _currentType = (OperationSystem.Type)i;
                    return _currentType;
                }
            }

            return _currentType;
        }

        public enum Type : int
        {
            Unknown = 0,
            Android = 1,
            iPhone = 2,
            Windows = 3,
            Mac = 4,
            MAX = 5,
        }
    }
}
