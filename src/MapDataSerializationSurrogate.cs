/*
 * Serializes MapData as its scene name only and resolves that name through the assigned WorldData
 * on load. WorldData must be set before deserializing, which CreateBinaryFormatter does.
 */
using System.Runtime.Serialization;

public class MapDataSerializationSurrogate : ISerializationSurrogate
{
    public WorldData WorldData { get; set; }

    public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
    {
        MapData mapData = (MapData)obj;
        info.AddValue("SceneName", mapData.SceneName);
    }

    public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
    {
        string name = (string)info.GetValue("SceneName", typeof(string));
        return WorldData.GetMapDataBySceneName(name);
    }
}
