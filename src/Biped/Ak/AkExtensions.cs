/*
 * Registers an AkGameObj with an environment by reading the private m_envData field through
 * reflection, then passing the environment's and the object's colliders to that data. Nothing is
 * added unless the object is environment-aware, the field is found and holds data, and the object
 * has a Collider.
 */
using UnityEngine;

namespace Biped.Ak
{
    public static class AkExtensions
    {
        public static void RegisterToEnvironment( this AkGameObj obj, AkEnvironment environment) 
        {
            AkGameObjEnvironmentData data = null;
            System.Reflection.FieldInfo fi_env_data = typeof(AkGameObj).GetField("m_envData", System.Reflection.BindingFlags.Instance |System.Reflection.BindingFlags.NonPublic);
            if (fi_env_data != null)
            {
                data = (AkGameObjEnvironmentData)fi_env_data.GetValue(obj);
            }
            Collider col = obj.GetComponent<Collider>();
            if (obj.isEnvironmentAware && data != null && col)
            {
                data.AddAkEnvironment( environment.GetComponent<Collider>(), col);
            }
        }
    }

}
