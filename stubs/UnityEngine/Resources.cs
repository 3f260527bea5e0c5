// Stand-in for Unity's Resources folder, prefabs, assets and Instantiate (UnityEngine).
// Prefab placeholders are indented text: "name: Component ... member=value Event=Method".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object { }
    public class Texture : Object { }
    public class AudioClip : Object { }
    public class RuntimeAnimatorController : Object { }
    public class PhysicMaterial : Object { }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;
        readonly int width;
        public Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) { this.width = width; pixels = new Color[width * height]; }
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        /// <summary>
        /// Apply does nothing in this stub, whereas Unity uploads the pixels set since the last
        /// call to the texture's GPU copy; SetPixel here only writes the array held in this object.
        /// </summary>
        public void Apply() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }
        public void SetColor(string name, Color value) => values[name] = value;
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public class Mesh : Object
    {
        /// <summary>
        /// This stub hands back the very array last assigned, so changing its elements changes this
        /// mesh, whereas Unity's Mesh.vertices returns a new copy on each read and edits take
        /// effect only once the array is assigned back.
        /// </summary>
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public Vector2[] uv { get; set; }
    }

    public static class Resources
    {
        /// <summary>The Resources folder copied beside the build.</summary>
        public static readonly string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static Dictionary<string, Type> componentTypes;

        public static Object Load(string path) => Load<Object>(path);

        public static T Load<T>(string path) where T : Object
        {
            var type = typeof(T);
            var isObject = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object);
            if (type == typeof(Object) && !File.Exists(Path.Combine(Root, path + ".prefab")) && ReadText(path) != null) return Load<TextAsset>(path) as T;
            if (isObject)
            {
                var go = (GameObject)Cached(path, typeof(GameObject), () => LoadGameObject(path));
                if (go == null || type == typeof(GameObject) || type == typeof(Object)) return go as T;
                return go.GetComponent<T>();
            }
            if (type == typeof(TextAsset)) return (T)Cached(path, type, () => ReadText(path) is string s ? new TextAsset { name = path, text = s } : null);
            // Missing art is a blank placeholder named after its path.
            return (T)Cached(path, type, () => { var o = (Object)Activator.CreateInstance(type, true); o.name = path; return o; });
        }

        static Object Cached(string path, Type type, Func<Object> load)
        {
            if (!cache.TryGetValue((path, type), out var o)) cache[(path, type)] = o = load();
            return o;
        }

        static string ReadText(string path)
        {
            var dir = Path.GetDirectoryName(Path.Combine(Root, path));
            var name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, name + ".*").FirstOrDefault(f => !f.EndsWith(".prefab"));
            return file == null ? null : File.ReadAllText(file);
        }

        static Object LoadGameObject(string path)
        {
            var file = Path.Combine(Root, path + ".prefab");
            Engine.loadingAsset = true;
            try
            {
                if (File.Exists(file)) return Prefab.Parse(File.ReadAllLines(file));
                // Where the path has no .prefab file, this stub builds a fresh GameObject named
                // after the path's last segment. For example, "UI/Shop" gives a GameObject "Shop",
                // with a MonoBehaviour named Shop added when such a type exists. Unity's
                // Resources.Load instead returns null for a path with no asset.
                var name = path.Substring(path.LastIndexOf('/') + 1);
                var go = new GameObject(name);
                if (ComponentType(name) is Type t && typeof(MonoBehaviour).IsAssignableFrom(t)) go.AddComponent(t);
                // Unity leaves a loaded prefab's unassigned serialized references null; here Bind
                // fills them with a same-named descendant or a new blank child.
                Prefab.Bind(go);
                return go;
            }
            finally
            {
                Engine.loadingAsset = false;
            }
        }

        internal static Type ComponentType(string name)
        {
            if (componentTypes == null)
            {
                componentTypes = new Dictionary<string, Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                    {
                        if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition) componentTypes.TryAdd(t.Name, t);
                    }
                }
            }
            componentTypes.TryGetValue(name, out var type);
            return type;
        }
    }

    static class Prefab
    {
        internal static GameObject Parse(string[] lines)
        {
            var stack = new List<GameObject>();
            var assignments = new List<(GameObject, string, string)>();
            foreach (var raw in lines)
            {
                var line = raw.TrimEnd();
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                var depth = (line.Length - line.TrimStart().Length) / 2;
                var colon = line.IndexOf(':');
                var go = new GameObject(line.Substring(0, colon).Trim());
                if (depth > 0) go.transform.SetParent(stack[depth - 1].transform, false);
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(go);
                foreach (var token in line.Substring(colon + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    var eq = token.IndexOf('=');
                    if (eq > 0) assignments.Add((go, token.Substring(0, eq), token.Substring(eq + 1)));
                    else go.AddComponent(Resources.ComponentType(token) ?? throw new ArgumentException("Unknown component " + token));
                }
            }
            foreach (var (go, member, value) in assignments) Assign(go, member, value);
            Bind(stack[0]);
            return stack[0];
        }

        static void Assign(GameObject go, string member, string value)
        {
            if (member == "active")
            {
                go.active = bool.Parse(value);
                return;
            }
            foreach (var c in go.components)
            {
                for (var t = c.GetType(); t != null; t = t.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    var field = t.GetField(member, flags);
                    var prop = field == null ? t.GetProperty(member, flags) : null;
                    if (field == null && prop == null) continue;
                    var type = field?.FieldType ?? prop.PropertyType;
                    if (typeof(UnityEventBase).IsAssignableFrom(type))
                    {
                        ((UnityEventBase)(field?.GetValue(c) ?? prop.GetValue(c))).AddPersistentListener(Handler(go, value), value);
                        return;
                    }
                    var v = Convert(value, type);
                    if (field != null) field.SetValue(c, v);
                    else prop.SetValue(c, v);
                    return;
                }
            }
            throw new ArgumentException("No member " + member + " on " + go.name);
        }

        /// <summary>The nearest component up the hierarchy with a public method of that name.</summary>
        static Component Handler(GameObject go, string method)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                foreach (var c in t.go.components)
                {
                    if (c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public) != null) return c;
                }
            }
            throw new ArgumentException("No handler " + method + " above " + go.name);
        }

        static object Convert(string value, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(Vector3) || type == typeof(Vector2))
            {
                var f = value.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                var v = new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
                return type == typeof(Vector2) ? (object)(Vector2)v : v;
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static bool IsBindable(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

        /// <summary>Fills each empty serialized GameObject or component field of the game's scripts
        /// with the descendant of the same name, or else a new blank child of that name.</summary>
        internal static void Bind(GameObject root)
        {
            var all = new List<Transform> { root.transform };
            for (int i = 0; i < all.Count; i++)
            {
                var go = all[i].go;
                foreach (var c in go.components.ToArray())
                {
                    if (c.GetType().Assembly == typeof(Object).Assembly) continue;
                    foreach (var field in Cloner.SerializedFields(c.GetType()))
                    {
                        var ft = field.FieldType;
                        var elem = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                        if (IsBindable(ft) && field.GetValue(c) as Object == null)
                        {
                            var found = Descendant(go, field.Name);
                            if (found == null)
                            {
                                found = new GameObject(field.Name);
                                found.transform.SetParent(go.transform, false);
                            }
                            field.SetValue(c, ft == typeof(GameObject) ? found : (object)(found.GetComponent(ft) ?? found.AddComponent(ft)));
                        }
                        else if (elem != null && IsBindable(elem) && (field.GetValue(c) as ICollection)?.Count is null or 0
                                 && Descendant(go, field.Name) is GameObject holder)
                        {
                            var items = holder.transform.children.Select(t => elem == typeof(GameObject) ? t.go : (object)t.GetComponent(elem)).ToList();
                            var value = ft.IsArray ? Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(ft);
                            for (int k = 0; k < items.Count; k++)
                            {
                                if (ft.IsArray) value[k] = items[k];
                                else value.Add(items[k]);
                            }
                            field.SetValue(c, value);
                        }
                    }
                }
                all.AddRange(go.transform.children);
            }
        }

        /// <summary>Breadth first; a node whose own script has fields to bind binds its own subtree.</summary>
        static GameObject Descendant(GameObject go, string name)
        {
            var queue = new Queue<Transform>(go.transform.children);
            while (queue.Count > 0)
            {
                var t = queue.Dequeue();
                if (t.name == name) return t.go;
                if (t.go.components.Any(c => c.GetType().Assembly != typeof(Object).Assembly && Cloner.SerializedFields(c.GetType()).Any(f => IsBindable(f.FieldType)))) continue;
                foreach (var child in t.children) queue.Enqueue(child);
            }
            return null;
        }
    }

    static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly object Skip = new object();

        /// <summary>Public or [SerializeField] instance fields, as Unity serializes a script.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))) yield return f;
                }
            }
        }

        /// <summary>Every field of the engine's own components, the serialized fields of the game's.</summary>
        static IEnumerable<FieldInfo> CopiedFields(Type type)
        {
            for (var t = type; t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                var fields = t.Assembly == engine
                    ? t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    : SerializedFields(t).Where(f => f.DeclaringType == t).ToArray();
                foreach (var f in fields) yield return f;
            }
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is Component comp)
            {
                var go = (GameObject)Clone(comp.gameObject, parent, worldPositionStays);
                return go.components[comp.go.components.IndexOf(comp)];
            }
            if (!(original is GameObject src))
            {
                // A Material, Mesh or other non-GameObject comes back as a blank instance of the
                // same type with only the name copied, whereas Unity's Instantiate copies its data
                // as well. So colours, floats, textures or vertices set on the original are not on
                // the copy.
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                copy.name = original.name;
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var dst = CloneTree(src, map);
            foreach (var pair in map.ToArray())
            {
                if (!(pair.Key is Component from) || from is Transform) continue;
                foreach (var f in CopiedFields(from.GetType()))
                {
                    var v = Copy(f.GetValue(from), map);
                    if (v != Skip) f.SetValue(pair.Value, v);
                }
            }
            dst.name = src.name + "(Clone)";
            if (parent != null) dst.transform.SetParent(parent, worldPositionStays);
            else Engine.Refresh(dst);
            return dst;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name) { active = src.active, layer = src.layer };
            map[src] = dst;
            var s = (RectTransform)src.transform;
            var d = (RectTransform)dst.transform;
            d.localPosition = s.localPosition;
            d.localEulerAngles = s.localEulerAngles;
            d.localScale = s.localScale;
            d.sizeDelta = s.sizeDelta;
            d.pivot = s.pivot;
            map[s] = d;
            foreach (var c in src.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = dst;
                dst.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in s.children)
            {
                var cc = CloneTree(child.go, map);
                Engine.roots.Remove(cc);
                cc.transform._parent = d;
                d.children.Add(cc.transform);
            }
            return dst;
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case UnityEventBase e: return e.Clone(map);
                case string _: return v;
                case Delegate _: return Skip;
            }
            var type = v.GetType();
            if (type.IsValueType) return v;
            if (v is IList list && (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var items = list.Cast<object>().Select(x => Copy(x, map)).ToArray();
                var copy = type.IsArray ? Array.CreateInstance(type.GetElementType(), items.Length) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Length; i++)
                {
                    if (type.IsArray) copy[i] = items[i];
                    else copy.Add(items[i]);
                }
                return copy;
            }
            if (!type.IsSerializable || type.Assembly == engine) return Skip;
            var obj = Activator.CreateInstance(type, true);
            foreach (var f in SerializedFields(type))
            {
                var fv = Copy(f.GetValue(v), map);
                if (fv != Skip) f.SetValue(obj, fv);
            }
            return obj;
        }
    }
}
