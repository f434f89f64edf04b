/*
 * A method-only attribute that stores the enum Type it is given in enumType, for whatever reads
 * the attribute.
 */
using System;
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Method)]
public class EnumActionAttribute : PropertyAttribute
{
    public Type enumType;
    public EnumActionAttribute(Type enumType)
    {
        this.enumType = enumType;
    }
}
