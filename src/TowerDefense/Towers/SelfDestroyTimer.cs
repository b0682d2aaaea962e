/*
 * Fires death and returns the object to the pool when the Timer given OnTimeEnd calls back, or
 * once its z reaches 3 units past the first starting node.
 */
using Core.Utilities;
using TowerDefense.Level;
using UnityEngine;
using UnityEngine.Events;
namespace TowerDefense.Towers
{
public class SelfDestroyTimer : MonoBehaviour
	{
		public float time = 5;
		public Timer timer;
		private float farthestZ;
		
		public UnityEvent death;

		private void Start()
		{
			farthestZ = EndlessLevelManager.instance.StartingNodeList[0].transform.position.z+3.0f;
		}
		protected virtual void OnEnable()
		{
			if (timer == null)
			{
				timer = new Timer(time, OnTimeEnd);
			}
			else
			{
				// Pooled objects that come back reuse their existing timer instead of building a
				// new one.
				timer.Reset();
			}
		}

		protected virtual void Update()
		{
			if (timer == null)
				return;

			timer.Tick(Time.deltaTime);
			if (gameObject.transform.position.z >= farthestZ)
			{
				OnTimeEnd();
			}
		}

		protected virtual void OnTimeEnd()
		{
			death.Invoke();
			Poolable.TryPool(gameObject);
			timer.Reset();
		}
	}
}
