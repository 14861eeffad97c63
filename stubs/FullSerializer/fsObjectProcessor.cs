// Stand-in for FullSerializer's fsObjectAttribute and fsObjectProcessor: a type may name a processor whose hooks
// fsSerializer calls around serialising and deserialising an instance of it.
using System;

namespace FullSerializer
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
	public sealed class fsObjectAttribute : Attribute
	{
		public Type Processor;

		public fsObjectAttribute()
		{
		}
	}

	public abstract class fsObjectProcessor
	{
		public virtual bool CanProcess(Type type)
		{
			return false;
		}

		public virtual void OnBeforeSerialize(Type storageType, object instance)
		{
		}

		public virtual void OnAfterSerialize(Type storageType, object instance, ref fsData data)
		{
		}

		public virtual void OnBeforeDeserialize(Type storageType, ref fsData data)
		{
		}

		public virtual void OnAfterDeserialize(Type storageType, object instance)
		{
		}
	}

}
