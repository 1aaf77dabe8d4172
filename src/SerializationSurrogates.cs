/*
 * Lets a .NET formatter serialize Unity Vector2 and Vector3 values by writing their components as
 * named floats x, y and z and reading them back. The names written in GetObjectData must match the
 * ones read in SetObjectData. These surrogates only take effect once they are registered for these
 * types with a surrogate selector.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

public class Vector2SerializationSurrogate : ISerializationSurrogate
{
   // Method called to serialize a Vector2 object
   public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
   {
      Vector2 v2 = (Vector2)obj;
      info.AddValue("x", v2.x);
      info.AddValue("y", v2.y);
   }

   // Method called to deserialize a Vector2 object
   public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
   {
      // Vectors are structs, so the cast unboxes a copy; the filled copy is boxed back into obj
      // and returned, and the returned value is the result.
      Vector2 v2 = (Vector2)obj;
      // GetValue returns object, so the cast unboxes the stored float; SerializationInfo throws if
      // the name is missing.
      v2.x = (float)info.GetValue("x", typeof(float));
      v2.y = (float)info.GetValue("y", typeof(float));
      obj = v2;
      return obj;
   }
}

public class Vector3SerializationSurrogate : ISerializationSurrogate
{
   // Method called to serialize a Vector3 object
   public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
   {
      Vector3 v3 = (Vector3)obj;
      info.AddValue("x", v3.x);
      info.AddValue("y", v3.y);
      info.AddValue("z", v3.z);
   }

   // Method called to deserialize a Vector3 object
   public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
   {
      // Same as for Vector2: the returned boxed copy carries the values, not the obj passed in.
      Vector3 v3 = (Vector3)obj;
      v3.x = (float)info.GetValue("x", typeof(float));
      v3.y = (float)info.GetValue("y", typeof(float));
      v3.z = (float)info.GetValue("z", typeof(float));
      obj = v3;
      return obj;
   }
}
