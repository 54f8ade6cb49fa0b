using System.Collections.Generic;
using QuaraVio.Core;
using UnityEngine;

namespace QuaraVio.Contracts.AssetBundle
{
    /// <summary>
    /// Marks a heavy part of a loaded level that is torn down over several frames: its child
    /// containers are destroyed one by one before the object itself. When no child containers
    /// are set, the other destructable components below this object are taken on Awake.
    /// </summary>
    public class DestructableAsyncComponent : BaseBehaviour
    {
        [SerializeField]
        private List<DestructableAsyncComponent> childs = new List<DestructableAsyncComponent>();

        /// <summary>
        /// The child containers, destroyed before this object.
        /// </summary>
        public List<DestructableAsyncComponent> Childs
        {
            get { return childs; }
        }

        public bool HasChildContainers
        {
            get { return childs != null && childs.Count > 0; }
        }

        protected override void Awake()
        {
            base.Awake();

            if (childs == null)
            {
                childs = new List<DestructableAsyncComponent>();
            }

            if (childs.Count == 0)
            {
                DestructableAsyncComponent[] found = GetComponentsInChildren<DestructableAsyncComponent>(true);

                for (int i = 0; i < found.Length; i++)
                {
                    if (found[i] != this)
                    {
                        childs.Add(found[i]);
                    }
                }
            }
        }
    }
}
