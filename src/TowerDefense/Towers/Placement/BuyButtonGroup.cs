/*
 * Holds a Unity Transform and two integers, stored unchanged from the constructor arguments.
 */
using UnityEngine;

namespace TowerDefense.Towers.Placement
{
	public class BuyButtonGroup
	{
		public Transform button;
		public int x, y;

		public BuyButtonGroup(Transform button, int x, int y)
		{
			this.button = button;
			this.x = x;
			this.y = y;
		}
	}
}
