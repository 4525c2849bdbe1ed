/*
 * One flying red bag, swapped to a gold icon when PersonalInfo.IsExamine is set; Move tweens it
 * and then deactivates it, which returns it to RedBagMoveAnim's pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RedBagItem : MonoBehaviour
{
	private void Awake()
	{
		if (HNSingleton<PersonalInfo>.Instance.IsExamine)
		{
			GetComponent<Image>().sprite = HNSingleton<ResourceLoader>.Instance.LoadSprite("Texture/Icon/Gold_M");
		}
	}

	public void Move(Vector3 startpos, Vector3 endPos)
	{
		transform.position = startpos;
		transform.DOMove(endPos, 0.4f).SetEase(Ease.InSine).OnComplete(delegate
		{
			gameObject.SetActive(false);
		});
	}
}
