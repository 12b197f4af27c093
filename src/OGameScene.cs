using UnityEngine;

namespace Bellavik
{
    /// <summary>
    /// The scene behind the popups; buttons that sit under it report to it.
    /// </summary>
    public class OGameScene : MonoBehaviour
    {
        public virtual void OnButtonDown(OButton button)
        {
        }

        public virtual void OnButtonUp(OButton button)
        {
        }
    }
}
