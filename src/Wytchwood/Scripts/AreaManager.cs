/*
 * Keeps a registry of Area objects under unique names and tracks which GameObjects are inside
 * which area by attaching InArea components to them. Areas register themselves here. AddToArea and
 * RemoveFromArea add or destroy that component and raise the static enter or exit event with the
 * area name and object. Lookups scan an object's InArea components and compare the name of the
 * area each one points to.
 */
using System.Collections.Generic;
using MBEvents;
using UnityEngine;

namespace Wytchwood
{
    public class AreaManager : MonoBehaviourSingleton<AreaManager>
    {
        public static MBEvent<string, GameObject> Event_OnAreaEnter { get; } = new MBEvent<string, GameObject>();
        public static MBEvent<string, GameObject> Event_OnAreaExit { get; } = new MBEvent<string, GameObject>();

        public Dictionary<string, Area> Areas { get; } = new Dictionary<string, Area>();
        public List<Area> AreaList { get; } = new List<Area>();

        /// <summary>
        /// A blank name is replaced by the GameObject name. A taken name gets the loop counter
        /// appended to the current name each pass, so Tree becomes Tree0, and if Tree0 is also
        /// taken it becomes Tree01.
        /// </summary>
        public void RegisterArea(Area area)
        {
            if (string.IsNullOrEmpty(area.AreaName))
            {
                Debug.LogWarning(area + " - Trying to register an area with a blank AreaName. Using gameobject name");
                area.AreaName = area.gameObject.name;
            }

            int index = 0;
            if (Areas.ContainsKey(area.AreaName))
            {
                Debug.LogWarning("Already had area with name " + area.AreaName + ", getting new name", area);
                while (Areas.ContainsKey(area.AreaName))
                {
                    area.AreaName = area.AreaName + index;
                    index++;
                }
            }

            Areas.Add(area.AreaName, area);
            AreaList.Add(area);
        }

        public void UnregisterArea(Area area)
        {
            Areas.Remove(area.AreaName);
            AreaList.Remove(area);
        }

        /// <summary>
        /// Removes in areas from all gameobjects. Call when you are wiping scenes and keeping us between scenes.
        /// </summary>
        public void Cleanup()
        {
            foreach (InArea area in FindObjectsOfType<InArea>())
            {
                Destroy(area);
            }
        }

        /// <summary>
        /// Shared buffer that GetComponents clears and refills on every GetInArea call, so a lookup
        /// doesn't allocate a new list.
        /// </summary>
        private static List<InArea> inArea { get; } = new List<InArea>();
        public InArea GetInArea(string areaName, GameObject obj)
        {
            obj.GetComponents(inArea);
            foreach (InArea area in inArea)
            {
                if (area.Area.AreaName == areaName)
                {
                    return area;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on prefix rather than exact name: an areaName of Forest finds an object that is
        /// in Forest2.
        /// </summary>
        public InArea GetInAreaWithSuffix(string areaName, GameObject obj)
        {
            foreach (var area in obj.GetComponents<InArea>())
            {
                if (area.Area.AreaName.StartsWith(areaName))
                {
                    return area;
                }
            }

            return null;
        }

        public bool IsInArea(string areaName, GameObject obj)
        {
            return GetInArea(areaName, obj) != null;
        }

        public bool IsInSimilarArea(string areaName, GameObject obj)
        {
            return GetInAreaWithSuffix(areaName, obj) != null;
        }

        /// <summary>
        /// The Areas indexer throws KeyNotFoundException when areaName was never registered. The
        /// enter event fires only after the InArea component is attached and pointed at the area.
        /// </summary>
        public void AddToArea(string areaName, GameObject obj)
        {
            obj.AddComponent<InArea>().Area = Areas[areaName];
            Event_OnAreaEnter.Run(areaName, obj);
        }

        /// <summary>
        /// The exit event fires even when the object had no InArea for that name.
        /// </summary>
        public void RemoveFromArea(string areaName, GameObject obj)
        {
            Destroy(GetInArea(areaName, obj));
            Event_OnAreaExit.Run(areaName, obj);
        }
    }
}
