using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElectricLine : MonoBehaviour
{
	public LineRenderer lRenderer;
	public float duration = 0.2f;

	public void Initialize(Vector2 source, Vector2 dest)
	{
		// handle a zero distance circle by choosing a random point within a unit circle and adjusting it slightly if it is zero
		if (Vector2.Distance(dest, source) <= 0f)
		{
			// If the endpoints coincide the normal below would be zero and the bolt would
			// collapse, so the end is pushed out by a random offset of at most one unit.
			Vector2 randPos = UnityEngine.Random.insideUnitCircle;
			if (randPos.magnitude <= 0f) randPos.x += 0.01f;
			dest += randPos;
		}

		// calculate vector for direction and line-forward normal
		Vector2 lineVector = (dest - source);
		// Perpendicular to the line: rotating (x, y) to (y, -x), e.g. (1, 0) gives (0, -1).
		Vector2 normal = new Vector2(lineVector.y, -lineVector.x).normalized;
		float magnitude = lineVector.magnitude;

		// determine variable positions to randomly adjust the line
		List<float> varPositions = new List<float>();
		// The first node sits on the source at fraction 0; the other nine lie between 10% and 90%
		// of the length, sorted so the bolt never doubles back.
		varPositions.Add(0);
		for (int p = 0; p < 9; p++)
		{
			varPositions.Add(UnityEngine.Random.Range(0.1f, 0.9f));
		}
		varPositions.Sort();

		// set max distance from end nodes
		float maxChange = 0.3f;

		// set temporary variables
		Vector2 prevNode = source;
		float prevWaver = 0;

		// Ten positions in total: nine interior nodes, with the last slot overwritten by the
		// destination after the loop.
		lRenderer.positionCount = varPositions.Count;
		for (int i = 1; i < varPositions.Count; i++)
		{
			// get the current position along the line
			float pos = varPositions[i];

			// calculate max waver allowed closer the ends
			float maxWaver = magnitude * 0.0125f * (pos - varPositions[i - 1]);

			// calculate max change allowed based of position towards node ends
			float distMax = pos > 0.95f ? 20f * (1f - pos) : maxChange;

			// calculate waver amount, max change amount
			float delta = UnityEngine.Random.Range(-80f, 80f);
			// Pulls the new offset toward the previous one, so neighbouring nodes stay close
			// unless maxWaver grows with a long line or a wide gap.
			delta -= (delta - prevWaver) * (1 - maxWaver);
			delta *= distMax;

			// calculate position of line
			Vector2 currNode = source + pos * lineVector + delta * normal;

			// display the line
			lRenderer.SetPosition(i - 1, new Vector3(prevNode.x, prevNode.y));

			// update node/waver
			prevNode = currNode;
			// Each pass writes the node from the previous pass, so slot i - 1 holds node i - 1 and
			// the first slot is always the source.
			prevWaver = delta;
		}

		// set last node to end, start fading effect
		lRenderer.SetPosition(varPositions.Count - 1, new Vector3(dest.x, dest.y));
		lRenderer.startColor = Color.white;
		lRenderer.endColor = Color.white;
		StartCoroutine(FadeOutLine());
	}

	private IEnumerator FadeOutLine()
	{
		var percent = 0f;
		while (percent <= 1f)
		{
			// Reaches 1 after roughly duration seconds; 0.2 s fades over about 12 frames at 60
			// fps.
			percent += Time.deltaTime * (1f / duration);
			Color lineColor = Color.Lerp(Color.white, Color.clear, percent);
			lRenderer.startColor = lineColor;
			lRenderer.endColor = lineColor;
			yield return null;
		}
		// The bolt removes itself once the fade is done, so each call to Initialize needs a fresh
		// instance.
		Destroy(gameObject);
	}
}
