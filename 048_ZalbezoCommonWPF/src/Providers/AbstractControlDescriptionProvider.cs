/*
 * Type description provider that makes TAbstract appear as TBase. Reflection-type queries and
 * instance creation for TAbstract are redirected to TBase. All other types fall through to the
 * provider previously registered for TAbstract.
 */
using System;
using System.ComponentModel;



namespace Zalbezo.Common.WPF.Providers
{
	public class AbstractControlDescriptionProvider<TAbstract, TBase> : TypeDescriptionProvider
	{
		public AbstractControlDescriptionProvider() :
			base(TypeDescriptor.GetProvider(typeof(TAbstract)))
		{
		}

		public override Type GetReflectionType(Type objectType, object instance)
		{
			if (objectType == typeof(TAbstract))
				return typeof(TBase);

			return base.GetReflectionType(objectType, instance);
		}

		public override object CreateInstance(IServiceProvider provider, Type objectType, Type[] argTypes, object[] args)
		{
			if (objectType == typeof(TAbstract))
				objectType = typeof(TBase);
			return base.CreateInstance(provider, objectType, argTypes, args);
		}
	}
}
