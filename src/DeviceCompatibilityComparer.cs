using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace TelroVex
{
    /// <summary>
    /// Класс для сравнения устройств и их совместимости
    /// </summary>
    public class DeviceCompatibilityComparer
    {
        // Кеш для хранения типов линий устройств
        private readonly Dictionary<string, HashSet<string>> _deviceTypesCache = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Возвращает типы портов с атрибутом line_name, а если таких нет — типы остальных портов
        /// </summary>
        public HashSet<string> GetSupportedTypesRef(XmlNode device)
        {
            // The cache is keyed by the device id attribute, so devices with no id all share the
            // empty key and the first one parsed answers for the rest.
            string deviceId = XmlUtils.GetAttributValue(device, "id", "");
            // A cached set is returned as the same instance, so a caller that changes it changes
            // the cache too.
            if (_deviceTypesCache.TryGetValue(deviceId, out HashSet<string> cachedTypes))
            {
                return cachedTypes;
            }

            var regularTypes = new HashSet<string>(); // Для port без атрибута line_name
            var specificTypes = new HashSet<string>(); // Для port с атрибутом line_name

            // The relative descendant path finds ports at any depth under the device, not only
            // direct children.
            var portNodes = device.SelectNodes(".//port");

            foreach (XmlNode port in portNodes)
            {
                // Проверяем есть ли у порта атрибут line_name
                string lineName = port.Attributes?["line_name"]?.Value;

                if (!string.IsNullOrEmpty(lineName))
                {
                    // Если line_name есть, добавляем в специфические типы
                    string portTypes = XmlUtils.GetAttributValue(port, "supported_types", "");
                    if (!string.IsNullOrEmpty(portTypes))
                    {
                        // Types are semicolon separated; empty pieces are dropped, so "A;;B;"
                        // gives A and B.
                        var types = portTypes.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var type in types)
                        {
                            specificTypes.Add(type);
                        }
                    }
                }
                else
                {
                    // Если line_name нет, добавляем в обычные типы
                    string portTypes = XmlUtils.GetAttributValue(port, "supported_types", "");
                    if (!string.IsNullOrEmpty(portTypes))
                    {
                        var types = portTypes.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var type in types)
                        {
                            regularTypes.Add(type);
                        }
                    }
                }
            }

            // Приоритет: если есть специфические типы (с line_name), возвращаем только их
            // Иначе возвращаем обычные типы
            if (specificTypes.Count > 0)
            {
                // Ports with line_name take priority: if any of them list types, the types of
                // ports without line_name are ignored for this device.
                _deviceTypesCache[deviceId] = specificTypes;
                return specificTypes;
            }

            _deviceTypesCache[deviceId] = regularTypes;
            return regularTypes;
        }

        /// <summary>
        /// Intersects the type sets of every device cached so far, so the result depends on which
        /// devices were looked up since the last ClearCache, not only on the current selection.
        /// </summary>
        public HashSet<string> CheckCommonPortType()
        {
            HashSet<string> commonSupportedTypes;

            // First throws on an empty cache, so at least one device must have been looked up
            // before this is called.
            var firstDevice = _deviceTypesCache.First();
            commonSupportedTypes = new HashSet<string>(firstDevice.Value);

            // Пересекаем поддерживаемые типы всех устройств
            foreach (var deviceEntry in _deviceTypesCache.Skip(1))
            {
                commonSupportedTypes.IntersectWith(deviceEntry.Value);
                if (commonSupportedTypes.Count == 0)
                {
                    // Null, not an empty set, means no common type; callers must check for null.
                    return null;
                }
            }
            return commonSupportedTypes;
        }

        public void ClearCache()
        {
            _deviceTypesCache.Clear();
        }
    }


    /// <summary>
    /// Класс для проверки совместимости всех выбранных устройств
    /// </summary>
    public class AllDevicesChecker
    {
        private readonly DeviceCompatibilityComparer _comparer;

        public AllDevicesChecker(DeviceCompatibilityComparer comparer)
        {
            _comparer = comparer;
        }

        /// <summary>
        /// Возвращает список совместимых типов, если все устройства совместимы
        /// </summary>
        public HashSet<string> AreAllDevicesCompatible(List<XmlNode> devices)
        {
            // Fewer than two devices gives null, the same answer as an incompatible set.
            if (devices == null || devices.Count < 2)
            {
                return null;
            }

            var firstDevice = devices[0];
            string firstCategory = XmlUtils.GetAttributValue(firstDevice, "category", "");
            string firstPostype = XmlUtils.GetAttributValue(firstDevice, "position_type", "");

            if (string.IsNullOrEmpty(firstCategory) || string.IsNullOrEmpty(firstPostype))
            {
                return null;
            }

            // Получаем поддерживаемые типы первого устройства
            var commonSupportedTypes = new HashSet<string>(_comparer.GetSupportedTypesRef(firstDevice));
            // The intersection is built from the given devices only, on a copy of the cached set.
            if (commonSupportedTypes.Count > 0)
            // Если тип первого устроства определна
            {
                // Проверяем остальные устройства
                for (int i = 1; i < devices.Count; i++)
                {
                    var device = devices[i];

                    // Проверяем категорию
                    string category = XmlUtils.GetAttributValue(device, "category", "");
                    if (category != firstCategory)
                        return null;

                    // Получаем поддерживаемые типы текущего устройства
                    var supportedTypes = _comparer.GetSupportedTypesRef(device);
                    commonSupportedTypes.IntersectWith(supportedTypes);
                }
                return commonSupportedTypes.Count > 0 ? commonSupportedTypes : null;
            }
            else
            {
                for (int i = 1; i < devices.Count; i++)
                {
                    var device = devices[i];

                    // Проверяем категорию
                    string category = XmlUtils.GetAttributValue(device, "category", "");
                    if (category != firstCategory)
                        return null;
                }
            }
            return null;
        }




    }


    /// <summary>
    /// Класс для поиска совместимых устройств
    /// </summary>
    public class CompatibleDevicesFinder
    {
        private readonly DeviceCompatibilityComparer _comparer;

        public CompatibleDevicesFinder(DeviceCompatibilityComparer comparer)
        {
            _comparer = comparer;
        }

        /// <summary>
        /// Находит совместимые устройства (alsoCompare)
        /// </summary>
        public List<XmlNode> FindCompatibleDevices(XmlNodeList devices, XmlNode referenceDevice, List<XmlNode> oldSelList, HashSet<string> commonPorts)
        {
            if (devices == null || devices.Count == 0 || referenceDevice == null)
            {
                return new List<XmlNode>();
            }

            string referenceId = XmlUtils.GetAttributValue(referenceDevice, "id", "");
            string referenceCategory = XmlUtils.GetAttributValue(referenceDevice, "category", "");
            string referencePostype = XmlUtils.GetAttributValue(referenceDevice, "position_type", "");

            // Получаем поддерживаемые типы эталонного устройства
            var referenceTypes = _comparer.GetSupportedTypesRef(referenceDevice);
            var compatibleDevices = new List<XmlNode>();

            // The count is read once before the loop, so the list is not re-counted on each pass.
            for (int i = devices.Count, j = 0; j < i; j++)
            {
                XmlNode currentDevice = devices[j];
                bool include = false;

                // Проверяем, не добавлено ли уже это устройство
                foreach (XmlNode deviceInList in oldSelList)
                {
                    if (XmlUtils.GetAttributValue(currentDevice, "id", "") == XmlUtils.GetAttributValue(deviceInList, "id", ""))
                    {
                        include = true;
                        break;
                    }
                }

                // Сравниваем типы портов у устройств той же категории
                    if (!include && XmlUtils.GetAttributValue(currentDevice, "category", "") == referenceCategory)
                    {
                        var currentTypes = _comparer.GetSupportedTypesRef(currentDevice);

                        // A non-empty commonPorts set replaces the reference types as the match
                        // target; null or empty falls back to the reference device.
                        if (commonPorts != null && commonPorts.Count > 0)
                        {
                            // One shared type is enough to include the device; full equality is
                            // not required.
                            if (commonPorts.Intersect(currentTypes).Any())
                            {
                                compatibleDevices.Add(currentDevice);
                                continue;
                            }
                        }
                        else
                        {
                            if(referenceTypes.Intersect(currentTypes).Any())
                            {
                                compatibleDevices.Add(currentDevice);
                                continue;
                            }
                        }
                    }
            }

            return compatibleDevices;
        }
    }

    /// <summary>
    /// Фасад для работы с совместимостью устройств
    /// </summary>
    public class DeviceCompatibilityService
    {


        private readonly DeviceCompatibilityComparer _comparer;
        private readonly AllDevicesChecker _checker;
        private readonly CompatibleDevicesFinder _finder;

        /// <summary>
        /// All three parts share one comparer, so they share one type cache.
        /// </summary>
        public DeviceCompatibilityService()
        {
            _comparer = new DeviceCompatibilityComparer();
            _checker = new AllDevicesChecker(_comparer);
            _finder = new CompatibleDevicesFinder(_comparer);
        }
   
        /// <summary>
        /// Проверяет совместимость всех выбранных устройств
        /// </summary>
        public HashSet<string> AreAllDevicesCompatible(List<XmlNode> devices)
        {
            return _checker.AreAllDevicesCompatible(devices);
        }

        /// <summary>
        /// Находит совместимые устройства (alsoCompare)
        /// </summary>
        public List<XmlNode> FindCompatibleDevices(XmlNodeList devices, XmlNode referenceDevice, List<XmlNode> oldSelList, HashSet<string> commonPorts)
        {
            return _finder.FindCompatibleDevices(devices, referenceDevice, oldSelList, commonPorts);
        }

        /// <summary>
        /// Очищает кеш
        /// </summary>
        public void ClearCache()
        {
            _comparer.ClearCache();
        }
    }
}
