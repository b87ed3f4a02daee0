/*
 * Serializable data pairing an ammo type with its projectile prefab, two icon sprites and two
 * further per-type settings.
 */
using System;
using UnityEngine;
using MivaNia.Messages;
using MivaNia.Util;

namespace MivaNia.Dungeon
{
    [Serializable]
    public class AmmoDescription
    {
        public AmmoType ammoType;
        public GameObject projectilePrefab;
        public Sprite icon7x7, icon5x5;

        public GetIcon getIcon;
        public ConsoleExtra consoleExtra;
    }
}
