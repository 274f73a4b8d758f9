using System.Runtime.Serialization;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Sequence serializable object interface.
	/// </summary>
	public interface ISequenceSerializable
	{
		/// <summary>
		/// Serialization of the object to the given sequence stream and context.
		/// </summary>
		void GetObjectData(SequenceSerializer serializer, StreamingContext context);

		/// <summary>
		/// Deserialization of the object from the given sequence stream and context.
		/// </summary>
		void SetObjectData(SequenceSerializer serializer, StreamingContext context);

		/// <summary>
		/// Specify how the object is named during serialization.
		/// </summary>
		string SerializedName { get; set;}
	}
}
