/*
 * Binds one keyed custom property to an item slot's additional-data container. Initialize reads
 * the stored string for the key into a fresh T if the container has it, otherwise falls back to
 * the supplied default, and writes the chosen value back under the key. Every later assignment to
 * value writes through to the container again. Initialize must run before value is read, because
 * _value stays unset until then.
 */
using CALVAREN.Items.Container;
using CALVAREN.Serialisation;
using Newtonsoft.Json;

namespace CALVAREN.Items.Data
{
    public class CustomPropertyData<T, DataContainer> where T : ICustomItemProperty, new() where DataContainer : ItemSlotAdditionalData
    {
        private string _dataKey;
        private T _value;
        private T _defaultValue;
        private DataContainer _container;

        public T value
        {
            get => _value;
            set
            {
                _value = value;
                Save();
            }
        }

        public CustomPropertyData(string key, DataContainer container, T defaultValue)
        {
            _dataKey = key;
            _container = container;
            _defaultValue = defaultValue;
        }


        public void Initialize()
        {
            _value = new T();
            if (_container.ContainsData(_dataKey))
            {
                // The container entry's value string is parsed into the new T created above, so T
                // must accept its own DeserializeCustom output.
                _value.DeserializeCustom(_container.GetData(_dataKey).value);
            }
            else
            {
                _value = _defaultValue;
            }
            _container.Add(_dataKey, _value);
        }

        private void Save()
        {
            _container.Add(_dataKey, _value);
        }
    }
}
