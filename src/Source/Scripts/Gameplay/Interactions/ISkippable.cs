/*
 * Single Skip method for objects that can be skipped.
 */
using UnityEngine;

public interface ISkippable
{
    void Skip();
}
