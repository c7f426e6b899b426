using System;
using UnityEngine;

namespace Skeletomb
{
	//NOTE: This should be on a separate GameObject that's disabled, otherwise we can see the disable graphics
	//      when starting the level.
	public class DisableWhileActive : MonoBehaviour
	{
		public GameObject DisableByTarget;
		public string DisableByName = string.Empty;

		GameObject currentTarget;

		/// <summary>
		/// DisableByTarget takes precedence over DisableByName. GameObject.Find only finds active
		/// objects.
		/// </summary>
		GameObject GetTargetGameObject()
		{
			if (this.DisableByTarget != null)
				return this.DisableByTarget;

			if (!String.IsNullOrEmpty(this.DisableByName))
				return GameObject.Find(this.DisableByName);
			
			return null;
		}

		void OnEnable ()
		{
			currentTarget = GetTargetGameObject ();
			if (currentTarget != null)
				currentTarget.SetActive (false);
		}

		/// <summary>
		/// Restores only the object hidden in OnEnable, even if the fields changed since.
		/// </summary>
		void OnDisable ()
		{
			if (currentTarget != null)
				currentTarget.SetActive (true);
		}
	}
}
