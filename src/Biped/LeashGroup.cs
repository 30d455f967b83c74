/*
 * Each frame, invokes OnTrigger with 1 if every reactor in reactorsList is ON; an empty list never
 * triggers, and it fires again every frame while all stay ON.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Biped
{
    public class LeashGroup: MonoBehaviour
    {
        public SwitchEvent OnTrigger;
        public List<LeashReactor> reactorsList = new List<LeashReactor>();

        public void Update()
        {
            if (reactorsList.Count > 0)
            {
                for(int i=0;i< reactorsList.Count;i++)
                {
                    if(reactorsList[i].status != ReactorStatus.ON)
                    {
                        return;
                    }
                }

                if (OnTrigger != null)
                {
                    OnTrigger.Invoke(1);
                }
            }
        }
    }
}
