/*
 * Serializes any Referenceable as its ID only. On load it returns whatever
 * WorldData.GetReferenceable yields for that ID, so no state beyond the ID is stored.
 */
using System.Runtime.Serialization;

public class ReferenceableSerializationSurrogate : ISerializationSurrogate
{
    public WorldData WorldData { get; set; }

    public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
    {
        Referenceable referenceable = (Referenceable)obj;
        info.AddValue("ID", referenceable.ID);
    }

    public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
    {
        int id = (int)info.GetValue("ID", typeof(int));
        return WorldData.GetReferenceable(id);
    }
}
