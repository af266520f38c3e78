/*
 * Implements the Unity event system's begin-drag, drag and end-drag callbacks on a MonoBehaviour,
 * holding an Inspector-set Specters reference and distance limit.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;


	public class DragBook : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public Specters spec;
		public float distanceLimit = 60f;
		public void OnBeginDrag(PointerEventData eventData)
		{		   
		}

		public void OnEndDrag(PointerEventData eventData)
		{		
		}
		public void OnDrag(PointerEventData eventData)
		{
		}
	}
