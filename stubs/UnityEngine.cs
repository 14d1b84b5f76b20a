// Stand-in for UnityEngine: just the object model the plug-in touches. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object {
        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        /// <summary>No scenes are loaded here, so every object already outlives them.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>Destroying a GameObject sends each of its components Unity's OnDestroy message.</summary>
        public static void Destroy(Object obj) {
            if (obj is GameObject go) {
                foreach (var component in go.components) SendMessage(component, "OnDestroy");
                go.components.Clear();
            }
        }

        internal static void SendMessage(object target, string message) =>
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
    }

    public sealed class GameObject : Object {
        internal readonly List<MonoBehaviour> components = [];

        public GameObject(string name) => this.name = name;

        public T AddComponent<T>() where T : MonoBehaviour, new() {
            var component = new T { gameObject = this };
            components.Add(component);
            SendMessage(component, "Awake");
            return component;
        }
    }

    public class MonoBehaviour : Object {
        public GameObject gameObject { get; internal set; }
    }

    /// <summary>An image loaded from a file: its name and bytes.</summary>
    public sealed class Sprite : Object {
        public Sprite(string name, byte[] bytes) {
            this.name = name;
            Bytes = bytes;
        }

        public byte[] Bytes { get; }
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
