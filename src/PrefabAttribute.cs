using System;

/// <summary>
/// Marks a GameEngineSingleton whose instance is made from the Resources prefab of the class's name.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class PrefabAttribute : Attribute
{
}
