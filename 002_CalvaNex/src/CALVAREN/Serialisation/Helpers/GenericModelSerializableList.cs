using System;
using System.Collections.Generic;

namespace CALVAREN.Serialisation.Helpers
{
    [Serializable]
    public class GenericModelSerializableList<BASE, MODEL> where BASE : IModelSerializable<MODEL>
    {
        public MODEL[] items;


        private List<MODEL> _itemList = new List<MODEL>();

        public void Add(BASE item)
        {
            _itemList.Add(item.GetSerializableModel());
            
            // The public array is rebuilt after every Add so the serialized field always mirrors
            // the private list. CopyFrom therefore copies the whole array once per element.
            items = _itemList.ToArray();
        }

        public void CopyFrom(List<BASE> list)
        {
            foreach (BASE listItem in list)
            {
                Add(listItem);
            }
        }

        /// <summary>
        ///     Think you need to override this, it's not JSON!
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var str = "";
            // Output carries a trailing comma, e.g. items A and B give "A,B,".
            foreach (var item in items) str += $"{item},";
            
            return str;
        }
    }
}
