/*
 * Extends a simulation region with a scene GameObject named "Region x:y" under the given parent,
 * plus a list of rendering sections; Destroy removes that GameObject.
 */
namespace KingdomsClient {
    using System.Collections.Generic;
    using KingdomsRealm;
    using UnityEngine;

    /// <summary>
    /// An extended grid region with local client information.
    /// </summary>
    public class ClientRegion : Region {
        public readonly GameObject GameObject;
        public readonly List<RealmRenderingSection> RenderSections = new List<RealmRenderingSection>();

        public ClientRegion(int x, int y, Vector2 worldPosition, Transform parent, bool isOpen)
            : base(x, y, isOpen) {
            // PrevOpen starts equal to the open flag given to the base.
            PrevOpen = isOpen;
            GameObject = new GameObject("Region " + x + ":" + y);
            GameObject.transform.parent = parent;
        }

        public bool PrevOpen { get; set; }

        public void Destroy() {
            Object.Destroy(GameObject);
        }
    }
}
