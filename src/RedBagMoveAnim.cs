/*
 * Plays red bag flight effects from a pool of 30 RedBagItem objects, built under this transform on
 * the first OnMove call; inactive items count as free. One overload launches a burst of count
 * bags, the other a single free bag, and both invoke an optional action when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedBagMoveAnim : MonoBehaviour
{
	public static RedBagMoveAnim Instance;

	private List<RedBagItem> RedBagList;

	private int poolSize = 30;

	private void Awake()
	{
		Instance = this;
	}

	public void OnMove(Vector3 startPos, Vector3 targetPos, int count, System.Action action = null)
	{
		// Moving to last sibling draws the effect above the other UI under the same parent.
		transform.SetAsLastSibling();
		if (RedBagList == null)
		{
			RedBagList = new List<RedBagItem>();
			for (int i = 0; i < poolSize; i++)
			{
				Transform obj = HNSingleton<ResourceLoader>.Instance.Load("UI/RedBagItem", transform).transform;
				RedBagItem redBagItem = obj.gameObject.AddComponent<RedBagItem>();
				obj.position = startPos;
				obj.localScale = Vector3.one;
				redBagItem.gameObject.SetActive(false);
				RedBagList.Add(redBagItem);
			}
		}
		StartCoroutine(Move(startPos, targetPos, count, action));
	}

	private IEnumerator Move(Vector3 _startPos, Vector3 _targetPos, int count = 10, System.Action action = null)
	{
		int index = 0;
		// Bags start 0.1 s apart from index 0, so with count 10 the last starts at 0.9 s and
		// action runs at 1.0 s.
		while (index < count)
		{
			RedBagList[index].gameObject.SetActive(true);
			RedBagList[index].Move(_startPos, _targetPos);
			yield return new WaitForSeconds(0.1f);
			index++;
		}
		action?.Invoke();
	}

	public void OnMove(Vector3 startPos, Vector3 targetPos, System.Action action = null)
	{
		transform.SetAsLastSibling();
		if (RedBagList == null)
		{
			RedBagList = new List<RedBagItem>();
			for (int i = 0; i < poolSize; i++)
			{
				Transform obj = HNSingleton<ResourceLoader>.Instance.Load("UI/RedBagItem", transform).transform;
				RedBagItem redBagItem = obj.gameObject.AddComponent<RedBagItem>();
				obj.position = startPos;
				obj.localScale = Vector3.one;
				redBagItem.gameObject.SetActive(false);
				RedBagList.Add(redBagItem);
			}
		}
		StartCoroutine(Move(startPos, targetPos, action));
	}

	private IEnumerator Move(Vector3 _startPos, Vector3 _targetPos, System.Action action = null)
	{
		// Takes the first inactive bag; if all 30 are in flight, nothing is shown and action never
		// runs.
		for (int i = 0; i < RedBagList.Count; i++)
		{
			if (RedBagList[i].gameObject.activeSelf)
			{
				continue;
			}
			RedBagList[i].transform.position = _startPos;
			RedBagList[i].gameObject.SetActive(true);
			// The bag sits at the start for 0.3 s, then flies, and action runs 0.3 s after launch,
			// before the 0.4 s tween ends.
			yield return new WaitForSeconds(0.3f);
			RedBagList[i].Move(_startPos, _targetPos);
			yield return new WaitForSeconds(0.3f);
			action?.Invoke();
			break;
		}
	}
}
