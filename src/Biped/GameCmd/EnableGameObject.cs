/*
 * Lets the console hide and restore scene objects by name, or, with no arguments, flip the current
 * level's ecsDebug flag. Objects this command deactivates are kept in disableObjects, because
 * GameObject.Find only returns active objects and could not locate them again. Re-enabling an
 * object takes it back out of that list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped.GameCmd
{
    public class EnableGameObject : IGameCommand
    {
        public override GameCommadType cmdType
        {
            get
            {
                return GameCommadType.CMD_ENABLEGAMEOBJECT;
            }
        }

        private bool enable = true;
        /// <summary>
        /// Several objects with the same name can be stored here; each enable call restores the
        /// earliest one still listed.
        /// </summary>
        private List<GameObject> disableObjects = new List<GameObject>();

        protected override bool Execute(string[] args)
        {
            if(args.Length > 1)
            {
                // A name without a true/false value is rejected. bool.Parse accepts "true" or
                // "false" in any letter case and throws on anything else.
                if (args.Length < 3)
                    return false;

                string name = args[1];
                bool bEnable = bool.Parse(args[2]);

                if(bEnable)
                {
                    // A name that was never disabled through this command matches nothing, so the
                    // call has no effect but still returns true.
                    for (var i = 0; i < disableObjects.Count; ++i)
                    {
                        if (disableObjects[i].name == name)
                        {
                            disableObjects[i].SetActive(bEnable);
                            disableObjects.RemoveAt(i);
                            break;
                        }
                    }
                }
                else
                {
                    var obj = GameObject.Find(name);

                    if (obj != null)
                    {
                        obj.SetActive(bEnable);
                        disableObjects.Add(obj);
                    }
                }



                return true;
            } 

            // With only the header, the first call sets ecsDebug to true and each later call flips
            // it.
            Level.CurLevel.ecsDebug = enable;
            enable = !enable;
            return true;
        }

        public override string CommadHeader()
        {
            return "enableobj";
        }

        protected override string GetHelper()
        {
            return "enableobj";
        }

        protected override string GetRespInfo()
        {
            return "";
        }

    }
}
