/*
 * Panel tabs, with Closed at -1, so None is 0.
 */
using UnityEngine;

public enum Tab
{
    Closed = -1,
    None,
    TabPlayer,
    TabHelper,
    TabEquipment,
    TabPet,
    TabArtifact,
    TabPerk
}
