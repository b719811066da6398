using System.Collections.Generic;
using UnityEngine;

namespace Functionality.SkinBehaviours
{
    public class SkinBehaviour : MonoBehaviour
    {
        public virtual void Awake() 
        {
            //Add this to the Skin Manager and Call the OnSkin method
            SkinManager.SkinBehaviours.Add(this);
            this.OnSkin();
        }

        public virtual void OnSkin() {}

        public virtual void OnDestroy()
        {
            //Remove this from the Skin Maager
            SkinManager.SkinBehaviours.Remove(this);
        }
    }
}
