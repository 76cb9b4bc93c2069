/*
 * Moves this object by a multiple of another transform's local position, giving a parallax offset.
 * LateUpdate does work only when the owner's position differs from the last one it saw.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class ParallaxDrag : MonoBehaviour  {
        public Transform OffsetOwner;
        public float Ratio;
        
#region Monobehaviour
        
        void LateUpdate() {
            // _offset starts at zero, so nothing moves until the owner leaves its origin.
            if (OffsetOwner.transform.localPosition == _offset) {
                return;    
            }

            _offset = OffsetOwner.transform.localPosition;
            float ratio = Ratio;
            if (transform.IsChildOf (OffsetOwner.transform)) {
                // A child already moves with the owner, so one is taken off the ratio; for
                // example, 0.5 becomes -0.5, pulling the child back by half the owner's offset.
                --ratio;
            }

            Vector3 newPosition = this.transform.localPosition;
            newPosition = OffsetOwner.localPosition * ratio;
            this.transform.localPosition = newPosition;
        }
        
#endregion        
        
#region private fields
        
        private Vector3 _offset;
        
#endregion
    }
}
