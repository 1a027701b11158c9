using System;
using System.Collections.Generic;
using PeldeLia.Languages;

namespace PeldeLia
{
    /// <summary>
    /// A Class that can be used to share values globaly
    /// </summary>
    public class GlobalChange
    {
        /// <summary>
        /// On Value Changed
        /// </summary>
        public static event VObjectString OnValueChanged;


        /// <summary>
        /// On Value Changed from a thread
        /// </summary>
        public static event VObjectString OnThreadValueChanged;


        /// <summary>
        /// On item changed
        /// </summary>
        public static event VString OnItemChanged;


        /// <summary>
        /// Items list
        /// </summary>
        static Dictionary<string, object> MyItems = new Dictionary<string, object>();


        /// <summary>
        /// Say a value has changed
        /// </summary>
        public static void ChangeValue(object NewObject, string Value)
        {
            if (OnValueChanged != null)
            {
                // This event only notifies subscribers. Nothing is stored in the table.
                OnValueChanged(NewObject, Value);
            }
        }


        /// <summary>
        /// Say a value has changed
        /// </summary>
        public static void ChangeItem(string Value)
        {
            if (OnItemChanged != null)
            {
                OnItemChanged(Value);
            }
        }


        /// <summary>
        /// Say a value has changed from a thread
        /// </summary>
        public static void ChangeThreadValue(object NewObject, string Value)
        {
            if (OnThreadValueChanged != null)
            {
                OnThreadValueChanged(NewObject, Value);
            }
        }

        
        /// <summary>
        /// Get a table item
        /// </summary>
        public static object Get(string Name)
        {
            // A missing name returns null, so a name that was never set cannot be told apart from
            // one that was removed.
            if (MyItems.ContainsKey(Name))
            {
                return MyItems[Name];
            }

            return null;
        }


        /// <summary>
        /// Set a table item
        /// </summary>
        public static void Set(string Name, object NewItem)
        {
            // Setting null removes the item. OnItemChanged fires only if the item was actually
            // there.
            if (NewItem == null)
            {
                if (MyItems.ContainsKey(Name))
                {
                    MyItems.Remove(Name);

                    if (OnItemChanged != null)
                    {
                        OnItemChanged(Name);
                    }
                }
            }
            else
            {
                if (MyItems.ContainsKey(Name))
                {
                    // The item is compared with Equals, so setting an equal value neither replaces
                    // it nor fires OnItemChanged.
                    if (!MyItems[Name].Equals(NewItem))
                    {
                        MyItems[Name] = NewItem;

                        if (OnItemChanged != null)
                        {
                            OnItemChanged(Name);
                        }
                    }
                }
                else
                {
                    // A new name is added and OnItemChanged fires once.
                    MyItems.Add(Name, NewItem);

                    if (OnItemChanged != null)
                    {
                        OnItemChanged(Name);
                    }
                }
            }
        }
        
    }
}
