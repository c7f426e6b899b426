using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Skeletomb
{
	public class LightsOnPuzzle: MonoBehaviour 
	{
		public Transform ButtonRoot;

		PuzzleButton[,] buttonGrid;

		public UnityEvent OnComplete;

		int CountX { get{ return buttonGrid != null ? buttonGrid.GetLength (0) : 0; } }
		int CountY { get{ return buttonGrid != null ? buttonGrid.GetLength (1) : 0; } }

		bool IsSolved()
		{
			if (buttonGrid == null)
				return false;

			//Lights Out Auto Solve algorithm does not exist, so we're just going to accept a random level
			//as solved if the lights are on.
			foreach (var piece in buttonGrid)
			{
				if (!piece.CurrentState)
					return false;
			}
			return true;
		}

		void Start()
		{
			PuzzleButton[] buttons = ButtonRoot.GetComponentsInChildren<PuzzleButton> ();
			int length = buttons.Length;
			if (length <= 0)
				return; //no buttons!

			// The grid is floor(sqrt(count)) wide. For example, 10 buttons give a 3x3 grid, and
			// the last button in sort order is left out.
			int width = (int)Mathf.Sqrt(length);
			if (width <= 0)
				return; //no buttons!
			
			//have to sort the buttons into a proper grid
			List<PuzzleButton> sortedButtons = new List<PuzzleButton>(buttons);
			sortedButtons.Sort((PuzzleButton a, PuzzleButton b)=>
			{
				Vector3 posA = a.transform.position;
				Vector3 posB = b.transform.position;
				// The key z*10+x orders rows by z, then by x, only while a row spans less than 10
				// units in x.
				return (posA.z * 10 + posA.x).CompareTo((posB.z * 10 + posB.x));
			});
				
			buttonGrid = new PuzzleButton[width,width];
			for (int y = 0; y < width; y++) 
			{
				for (int x = 0; x < width; x++) 
				{
					PuzzleButton button = sortedButtons [x + y * width];
					buttonGrid [x,y] = button;
					// Copies so each closure captures its own cell rather than the final loop
					// values.
					int localX = x;
					int localY = y;
					// All lights start on, which is the solved state, so the scramble below is
					// required.
					button.SetSwitch(true);
					button.OnTriggered.AddListener (()=>{TriggerPuzzlePiece(localX,localY);});
				}
			}
			
			Chaos.PushSeed (Singleton<WorldBuilder>.Instance.CurrentStage.Seed);
			{
				// Applies groups of three real moves until unsolved, so the scrambled grid can
				// always be solved.
				while (IsSolved()) 
				{
					for (int i = 0; i < 3; i++) 
					{
						//NOTE: We can't randomize every one, because some may undo others. Causing it to
						//      be solved without trying sometimes. 
						int x = Random.Range (0, CountX);
						int y = Random.Range (0, CountY);
						TriggerPuzzlePiece (x,y,true);
					}
				}
			}
			Chaos.PopSeed();
		}

		/// <summary>
		/// Toggles the cell and its in-grid neighbours. Scrambling suppresses completion.
		/// </summary>
		void TriggerPuzzlePiece(int x, int y, bool scrambling = false)
		{
			
			//Lights Out algorithm.
			//http://mathforum.org/mathimages/index.php/Lights_Out
			buttonGrid [x,y].ToggleSwitch ();
			if (x > 0)
				buttonGrid [x-1,y].ToggleSwitch ();
			if (y > 0)
				buttonGrid [x,y-1].ToggleSwitch ();
			if (x < CountX-1)
				buttonGrid [x+1,y].ToggleSwitch ();
			if (y < CountY-1)
				buttonGrid [x,y+1].ToggleSwitch ();
			
			if (!scrambling && IsSolved() && OnComplete != null)
			{
				OnComplete.Invoke ();
				//Have to do this in a second loop, otherwise all the others are disabled and wont update switch state!
				foreach(var piece in buttonGrid)
				{
					piece.DisableButton();
				}
			}
			
		}
	}

}
