/*
 * Declares a subtype of Event that adds no members of its own.
 */
using UnityEngine;

namespace Zenletia.Model
{
    public class LineStickerEvent : Event { }
}
