/*
 * An attribute type with no members that is itself marked with this same attribute.
 */
using System;

[SourceMarker]
internal sealed class SourceMarkerAttribute : Attribute
{
}
