using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    /// <summary>
    /// Holds named properties per cell, each tagged with its GridInformationType. Only integer
    /// properties are read and written here; a property never set reads as the default given.
    /// </summary>
    public class GridInformation : MonoBehaviour
    {
        struct GridInformationValue
        {
            public GridInformationType type;
            public object data;
        }

        Dictionary<(Vector3Int, string), GridInformationValue> positionProperties =
            new Dictionary<(Vector3Int, string), GridInformationValue>();

        public void SetPositionProperty(Vector3Int position, string name, int positionProperty)
        {
            positionProperties[(position, name)] = new GridInformationValue
            {
                type = GridInformationType.Integer,
                data = positionProperty
            };
        }

        public int GetPositionProperty(Vector3Int position, string name, int defaultValue)
        {
            if (positionProperties.TryGetValue((position, name), out GridInformationValue value)
                && value.type == GridInformationType.Integer)
                return (int)value.data;
            return defaultValue;
        }
    }
}
