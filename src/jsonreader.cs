/*
 * Loads a JSON file whose top level must be an array of objects and offers lookups on it. The
 * constructor parses the file once into jarray. ParseEntity walks every top-level object to build
 * an Entity from its name, texture and components, turning each component object into a concrete
 * class chosen by its classname. GetKeyInt, GetKeyString and GetKeyFloat return the first value
 * that a SelectToken path finds across the top-level objects, and FindTokens collects every
 * property with a given name at any depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.IO;
using SFML.System;

namespace privalia
{
    public class jsonreader
    {
        JArray jarray;
        string fullpath;

        #region PRIVATE_METHODS

        /// <summary>
        /// Deserializer does NOT return a reference.
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        private Component ReadComponents(JObject component)
        {
            //The classname is used to determine which class to serialize.
            string classname = component["classname"].ToString();

            // The match is case-sensitive and the names differ in casing ("InventoryUse" beside
            // "throwable"), so a JSON value must use exactly the spelling of its case. An unknown
            // name shows a popup naming the file and yields null.
            switch (classname)
            {
                case "throwable":
                    // The whole object, classname included, is deserialized into a new instance of
                    // the chosen type.
                    return JsonConvert.DeserializeObject<CThrowable>(component.ToString());
                case "throwhit":
                    return JsonConvert.DeserializeObject<CThrowHit>(component.ToString());
                case "glass":
                    return JsonConvert.DeserializeObject<CGlass>(component.ToString());
                case "gettable":
                    return JsonConvert.DeserializeObject<CGettable>(component.ToString());
                case "InventoryUse":
                    return JsonConvert.DeserializeObject<CInventoryUse>(component.ToString());
                case "ItemPool":
                    return JsonConvert.DeserializeObject<CItemPool>(component.ToString());
                case "finger":
                    return JsonConvert.DeserializeObject<CFinger>(component.ToString());
                case "rookmove":
                    return JsonConvert.DeserializeObject<CRookMove>(component.ToString());
                case "rookattack":
                    return JsonConvert.DeserializeObject<CRookAttack>(component.ToString());
                case "pawnmove":
                    return JsonConvert.DeserializeObject<CPawnMove>(component.ToString());
                case "pawnattack":
                    return JsonConvert.DeserializeObject<CPawnAttack>(component.ToString());
                case "gasburst":
                    return JsonConvert.DeserializeObject<CGasBurst>(component.ToString());
                case "death":
                    return JsonConvert.DeserializeObject<CDeath>(component.ToString());
                default: 
                    Helpers.ErrorPopup(String.Format("Problem in JSON file.\n\nUnrecognized component classname:\n'{0}'\n\nfile: {1}", classname, fullpath));
                    return null;
            }
        }

        /// <summary>
        /// Iterates all tokens in the container (input), adding any found to the list (output).
        /// </summary>
        /// <param name="containerToken"></param>
        /// <param name="name"></param>
        /// <param name="matches"></param>
        private void FindTokens(JToken containerToken, string name, List<JToken> matches)
        {
            // Values that are neither objects nor arrays end the recursion without adding
            // anything.
            if (containerToken.Type == JTokenType.Object)
            {
                // Depth-first: a matching property's value is added before any matches inside it,
                // so for {"a":{"a":1}} and name "a" the list is [{"a":1}, 1].
                foreach (JProperty child in containerToken.Children<JProperty>())
                {
                    if (child.Name == name)
                    {
                        matches.Add(child.Value);
                    }
                    FindTokens(child.Value, name, matches);
                }
            }
            else if (containerToken.Type == JTokenType.Array)
            {
                foreach (JToken child in containerToken.Children())
                {
                    FindTokens(child, name, matches);
                }
            }
        }

        /// <summary>
        /// Returns the token from the parsed file associated with the requested keyname (null if DNE).
        /// </summary>
        /// <param name="keyname"></param>
        /// <returns></returns>
        private JToken GetToken(string keyname)
        {
            foreach (JObject obj in jarray.Children<JObject>())
            {
                // Each top-level object is re-parsed into a copy before the path lookup. The first
                // object whose path matches wins, so a later object cannot override an earlier
                // key.
                JObject o2 = JObject.Parse(obj.ToString());
                JToken somekey = o2.SelectToken(keyname);
                if (somekey != null) return somekey;
            }
            return null;
        }

        #endregion

        #region PUBLIC_METHODS

        public jsonreader(string _path)
        {
            fullpath = _path;
            // Errors from opening or reading the file pass to the caller; a parse error instead
            // shows a popup and leaves jarray null.
            using (StreamReader r = new StreamReader(_path))
            {
                string json = r.ReadToEnd();
                try
                {
                    jarray = JArray.Parse(json);

                }
                catch (Exception e)
                {
                    Helpers.ErrorPopup(String.Format("Problem in JSON file.\n\nFile:\n{0}\n\nError:\n{1}", _path, e.Message));
                    jarray = null;
                }
            }
        }

        public Entity ParseEntity()
        {
            // The entity starts at the zero position; only its name, texture and components come
            // from the file.
            Entity result = new Entity(new Vector3f());
            List<Component> components = new List<Component>();

            foreach (JObject item in jarray.Children<JObject>())
            {
                JToken o2 = JObject.Parse(item.ToString());

                // Keys are matched case-insensitively across every top-level object, so each
                // "name" or "texture" found calls the setter again, in file order.
                foreach (JProperty key in o2.Children<JProperty>())
                {
                    //Find the entity's name and texture.
                    if (String.Compare(key.Name, "name", true) == 0)
                    { result.SetName(key.Value.ToString()); }
                    if (String.Compare(key.Name, "texture", true) == 0)
                    { result.SetSprite(key.Value.ToString()); }

                    //Loof through any/all components.
                    if (String.Compare(key.Name, "components", true) == 0)
                    {
                        // The children of the components property are its value, which is treated
                        // as an array whose elements are component objects; a null from an
                        // unrecognized classname is added to the list as well.
                        foreach (JArray component in key.Children())
                        {
                            foreach (JObject cItem in component.Children())
                            {
                                Component c = ReadComponents(cItem);
                                components.Add(c);
                            }
                        }
                    }
                }
            }

            result.SetComponents(components);
            return result;
        }

        public List<JToken> FindTokens(JToken containerToken, string name)
        {
            List<JToken> matches = new List<JToken>();
            FindTokens(containerToken, name, matches);
            return matches;
        }

        /// <summary>
        /// Returns an integer value of the requested keyname.
        /// </summary>
        /// <param name="keyname"></param>
        /// <returns></returns>
        public int GetKeyInt(string keyname)
        {
            // Uses Json.NET's explicit conversion of the found token to the requested type, as do
            // the string and float versions below.
            return (int)GetToken(keyname);
        }

        public string GetKeyString(string keyname)
        {
            return (string)GetToken(keyname);
        }

        public float GetKeyFloat(string keyname)
        {
            return (float)GetToken(keyname);
        }

        #endregion


    }
}
