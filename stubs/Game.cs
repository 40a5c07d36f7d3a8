// Stand-in for the game's own types that the mod reaches: its singletons, the player and its camera, and the trash system.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Il2CppScheduleOne.DevUtilities
{
    // The game's singletons take the Instance slot as they are made.
    public class PlayerSingleton<T> : MonoBehaviour where T : PlayerSingleton<T>
    {
        public static T Instance { get; private set; }
        protected PlayerSingleton() => Instance = (T)this;
    }

    public class NetworkSingleton<T> : MonoBehaviour where T : NetworkSingleton<T>
    {
        public static T Instance { get; private set; }
        protected NetworkSingleton() => Instance = (T)this;
    }
}

namespace Il2CppScheduleOne.PlayerScripts
{
    public sealed class Player : MonoBehaviour { }
    public sealed class PlayerCamera : DevUtilities.PlayerSingleton<PlayerCamera> { public Camera Camera; }
}

namespace Il2CppScheduleOne.Trash
{
    public class TrashItem : MonoBehaviour
    {
        public string ID;
        public Rigidbody _rigidbody;
        /// <summary>Set while a player drags the item about.</summary>
        public bool Dragged;
        public bool IsBeingDragged() => Dragged;

        public void DestroyTrash()
        {
            DevUtilities.NetworkSingleton<TrashManager>.Instance._trashItems.Remove(this);
            Destroy(gameObject);
        }
    }

    public sealed class TrashBag : TrashItem { }

    public sealed class TrashManager : DevUtilities.NetworkSingleton<TrashManager>
    {
        public readonly List<TrashItem> TrashPrefabs = new(), _trashItems = new();

        // Bags are filled by players, never generated.
        public TrashItem GetRandomGeneratableTrashPrefab()
        {
            var generatable = TrashPrefabs.Where(p => p is not TrashBag).ToList();
            return generatable.Count == 0 ? null : generatable[Random.Rng.Next(generatable.Count)];
        }

        // The guid names the item on the network, which is not here.
        public TrashItem CreateTrashItem(string id, Vector3 position, Quaternion rotation, Vector3 velocity, string guid)
        {
            var prefab = TrashPrefabs.First(p => p.ID == id);
            var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            go.name = prefab.gameObject.name;
            go.transform.SetParent(transform, false);
            go.transform.position = position;
            go.transform.rotation = rotation;
            go.transform.localScale = prefab.transform.localScale;
            var item = prefab is TrashBag ? go.AddComponent<TrashBag>() : go.AddComponent<TrashItem>();
            item.ID = id;
            item._rigidbody = go.AddComponent<Rigidbody>();
            item._rigidbody.velocity = velocity;
            _trashItems.Add(item);
            return item;
        }
    }
}
