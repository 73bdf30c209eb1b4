/*
 * Static helpers that create docking components by reflection, using the type's parameterless
 * constructor; any type whose instance is not an IDockingComponent is rejected with an exception.
 */
using System;

namespace Nordenix.Common.WPF.ViewModels.Base;

public interface INordenixDocumentFactory
{
	static Type GetViewModelType(string typeIdentifier)
	{
		throw new ArgumentException($"{typeIdentifier} is not an identifier of any NordenixViewModelBase type");
	}

	static IDockingComponent Create(string typeIdentifier)
	{
		return Create(GetViewModelType(typeIdentifier));
	}

	static IDockingComponent Create(Type type)
	{
		// The as-cast yields null for a non-IDockingComponent instance, and the check below turns
		// that null into an exception.
		IDockingComponent dockingComponent = Activator.CreateInstance(type) as IDockingComponent;
		if (dockingComponent == null)
		{
			throw new Exception(type.Name + " is not of type NordenixViewModelBase");
		}
		return dockingComponent;
	}
}
