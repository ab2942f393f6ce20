/*
 * Drives a fighter with random input. At most once per configured input interval, it samples every
 * input reference; between decisions, every input reads as default. Each sample picks a distance
 * behaviour from the AI options based on the normalized distance to the opponent. It then rolls
 * that behaviour's probabilities for moving, jumping and attacking, with optional restrictions
 * while the opponent is down.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomAI : AbstractInputController
{
	/// <summary>
	/// Negative infinity means no decision has been made yet.
	/// </summary>
	protected float timeLastDecision = float.NegativeInfinity;

	public override void Initialize (IEnumerable<InputReferences> inputs, int bufferSize)
	{
		timeLastDecision = float.NegativeInfinity;
		base.Initialize (inputs, bufferSize);
	}

	public override void DoUpdate ()
	{
		if (inputReferences == null) {
			return;
		}

		float now = Time.realtimeSinceStartup;
		// On the first update the clock starts now, so the first decision comes one full interval
		// later.
		if (timeLastDecision < 0) {
			timeLastDecision = now;
		}

		currentFrameInputs.Clear ();
		// This uses real time, so time scale does not affect how often decisions are made.
		bool decide = now - timeLastDecision >= UFE.config.aiOptions.inputFrequency;
		if (decide) {
			timeLastDecision = now;
		}

		foreach (InputReferences input in inputReferences) {
			// Every input gets an entry each frame; between decisions that entry is Default.
			currentFrameInputs[input] = decide ? ReadInput (input) : InputEvents.Default;
		}
	}

	public override InputEvents ReadInput (InputReferences inputReference)
	{
		ControlsScript self = UFE.GetControlsScript (player);
		if (self == null) {
			return InputEvents.Default;
		}
		ControlsScript opponent = self.opControlsScript;
		if (opponent == null) {
			return InputEvents.Default;
		}

		bool opponentDown = opponent.currentState == PossibleStates.Down;
		float deltaX = opponent.transform.position.x - self.transform.position.x;
		// Maps distance to a whole number from 0 to 100; for example, a normalized distance of
		// 0.437 becomes 44.
		int distance = Mathf.RoundToInt (100f * Mathf.Clamp01 (self.normalizedDistance));

		// Pick the behaviour whose range holds the distance, else the one reaching farthest
		float farthestRangeEnd = float.NegativeInfinity;
		AIDistanceBehaviour behaviour = null;
		foreach (AIDistanceBehaviour candidate in UFE.config.aiOptions.distanceBehaviour) {
			if (candidate == null) {
				continue;
			}
			if (distance >= candidate.proximityRangeBegins && distance <= candidate.proximityRangeEnds) {
				behaviour = candidate;
				break;
			}
			// The farthest end only matters when nothing matched, because in that case every
			// candidate has been scanned.
			if (candidate.proximityRangeEnds > farthestRangeEnd) {
				farthestRangeEnd = candidate.proximityRangeEnds;
			}
		}
		if (behaviour == null) {
			foreach (AIDistanceBehaviour candidate in UFE.config.aiOptions.distanceBehaviour) {
				// If several behaviours share the farthest end, the last of them wins.
				if (candidate != null && candidate.proximityRangeEnds == farthestRangeEnd) {
					behaviour = candidate;
				}
			}
		}
		if (behaviour == null) {
			return InputEvents.Default;
		}

		bool mayMove = UFE.config.aiOptions.moveWhenEnemyIsDown || !opponentDown;

		if (inputReference.inputType == InputType.HorizontalAxis) {
			float horizontal = 0;
			if (mayMove) {
				float forward = Random.Range (0f, 1f) < behaviour.movingForwardProbability ? 1f : 0f;
				float back = Random.Range (0f, 1f) < behaviour.movingBackProbability ? 1f : 0f;
				// Forward and back are rolled independently, and if both succeed they cancel to 0.
				// The sign of deltaX makes +1 point toward the opponent; Mathf.Sign returns 1 when
				// deltaX is 0.
				horizontal = Mathf.Sign (deltaX) * (forward - back);
			}
			return new InputEvents (horizontal, horizontal, horizontal != 0);
		}

		if (inputReference.inputType == InputType.VerticalAxis) {
			float vertical = 0;
			if (mayMove) {
				float up = Random.Range (0f, 1f) < behaviour.jumpingProbability ? 1f : 0f;
				// The downward roll uses movingBackProbability, and up plus down together give 0.
				float down = Random.Range (0f, 1f) < behaviour.movingBackProbability ? 1f : 0f;
				vertical = up - down;
			}
			return new InputEvents (vertical, vertical, vertical != 0);
		}

		// Movement is handled above, so this gate only blocks buttons.
		if (!UFE.config.aiOptions.attackWhenEnemyIsDown && opponentDown) {
			return InputEvents.Default;
		}

		switch (inputReference.engineRelatedButton) {
		case ButtonPress.Button1:
		case ButtonPress.Button2:
		case ButtonPress.Button3:
		case ButtonPress.Button4:
		case ButtonPress.Button5:
		case ButtonPress.Button6:
		case ButtonPress.Button7:
		case ButtonPress.Button8:
		case ButtonPress.Button9:
		case ButtonPress.Button10:
		case ButtonPress.Button11:
		case ButtonPress.Button12:
			// Each of the twelve buttons is rolled independently, so several may be pressed at
			// once.
			return new InputEvents (0f, 0f, Random.Range (0f, 1f) < behaviour.attackProbability);
		default:
			return InputEvents.Default;
		}
	}
}
