// Stand-in for the Steam Workshop UI library (renamed ELDAVEL.Steam.* in the game): the workshop API object
// that the platform layer creates and updates, the browse panel's play event and its item arguments.
// No workshop is queried.
using System;
using UnityEngine;

namespace ELDAVEL.Steam
{
    public interface ISteamWorkshopAPI
    {
        static ISteamWorkshopAPI Instance { get; set; }

        static bool IsInstanceSet
        {
            get { return Instance != null; }
        }

        void Update();
    }

    public class SteamWorkshopAPI : ISteamWorkshopAPI
    {
        public void Update()
        {
        }
    }
}

namespace ELDAVEL.Steam.Data
{
    public class WorkshopItem
    {
        public string Name;
        public string InstalledLocalFolder;
    }

    public class WorkshopItemEventArgs : EventArgs
    {
        public WorkshopItem Item;
    }
}

namespace ELDAVEL.Steam.UI
{
    public class SteamWorkshopUIBrowse : MonoBehaviour
    {
        public static SteamWorkshopUIBrowse Instance;

        public event Action<ELDAVEL.Steam.Data.WorkshopItemEventArgs> OnPlayButtonClick;

        private void Awake()
        {
            Instance = this;
        }
    }
}
