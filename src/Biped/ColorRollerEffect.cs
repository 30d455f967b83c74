/*
 * Shows or hides the roller's scale-fade children according to the state of the ColorVanishObject
 * on the same object. ScaleUpdate acts only when the state differs from the last one it saw, and
 * it stores the new state itself before reacting. APPEAR, AWAKE and PREVANISH show the children,
 * while every other state, including PRECHALLENGE, hides them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class ColorRollerEffect : AOIBehaviour
    {
        //-- temp variable
        [NonSerialized] public ColorVanishObject vanishObject = null;
        [NonSerialized] public List<SimpleDisplayScaleFade> scaleFadeList = null;

        //-- record
        [NonSerialized] public ColorVanishObjectState vanishObjectStateRecord;

        //-- init logic component
        private void Awake()
        {
            vanishObject = GetComponent<ColorVanishObject>();
            scaleFadeList = new List<SimpleDisplayScaleFade>(GetComponentsInChildren<SimpleDisplayScaleFade>());
        }

        //-- frame update
        private void Update()
        {
            ScaleUpdate();
        }

        //-- logic update
        private void ScaleUpdate()
        {
            if(!vanishObject)
            {
                return;
            }
            if(scaleFadeList == null)
            {
                return;
            }

            // The record starts at the enum's default value, so the first Update acts only if the
            // state already differs from it.
            if(vanishObjectStateRecord == vanishObject.state)
            {
                return;
            }
            vanishObjectStateRecord = vanishObject.state;
            if(vanishObject.state == ColorVanishObjectState.APPEAR || vanishObject.state == ColorVanishObjectState.AWAKE)
            {
                foreach(var curScaleFade in scaleFadeList)
                {
                    curScaleFade.Appear();
                }
            }
            else if(vanishObject.state == ColorVanishObjectState.PREVANISH)
            {
                foreach(var curScaleFade in scaleFadeList)
                {
                    curScaleFade.Appear();
                }
            }
            else
            {
                foreach(var curScaleFade in scaleFadeList)
                {
                    curScaleFade.Disappear();
                }
            }
        }
    }
}
