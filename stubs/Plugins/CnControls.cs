// Stands in for the virtual controls plug-in (CnControls.CnInputManager and SimpleJoystick): a
// joystick registers its two named axes and sets them while dragged; the game reads them by name.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls {

	public static class CnInputManager {

		internal static readonly Dictionary<string, VirtualAxis> Axes = new Dictionary<string, VirtualAxis>();

		public static float GetAxisRaw(string axisName) {
			VirtualAxis axis;
			// An axis name that is not registered gives 0 here, where the plug-in falls back to
			// Unity's Input.GetAxisRaw for that name.
			return Axes.TryGetValue(axisName, out axis) ? axis.Value : 0f;
		}

		public static void RegisterVirtualAxis(VirtualAxis axis) {
			Axes[axis.Name] = axis;
		}

		public static void UnregisterVirtualAxis(VirtualAxis axis) {
			VirtualAxis registered;
			if(Axes.TryGetValue(axis.Name, out registered) && registered == axis) {
				Axes.Remove(axis.Name);
			}
		}
	}

	public class SimpleJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {

		public string HorizontalAxisName = "Horizontal";
		public string VerticalAxisName = "Vertical";
		/// <summary>Pixels the pointer moves for a full axis.</summary>
		public float MovementRange = 50f;

		public bool isOnJoystick { get; private set; }

		private VirtualAxis _horizontalAxis;
		private VirtualAxis _verticalAxis;
		private Vector2 _pressPosition;

		void OnEnable() {
			_horizontalAxis = _horizontalAxis ?? new VirtualAxis(HorizontalAxisName);
			_verticalAxis = _verticalAxis ?? new VirtualAxis(VerticalAxisName);
			CnInputManager.RegisterVirtualAxis(_horizontalAxis);
			CnInputManager.RegisterVirtualAxis(_verticalAxis);
		}

		void OnDisable() {
			CnInputManager.UnregisterVirtualAxis(_horizontalAxis);
			CnInputManager.UnregisterVirtualAxis(_verticalAxis);
		}

		public void OnPointerDown(PointerEventData eventData) {
			_pressPosition = eventData.position;
			isOnJoystick = true;
		}

		/// <summary>
		/// Only sets the axes; no stick graphic moves, unlike the plug-in.
		/// </summary>
		public void OnDrag(PointerEventData eventData) {
			Vector2 offset = (eventData.position - _pressPosition) / MovementRange;
			if(offset.magnitude > 1f) {
				offset = offset.normalized;
			}
			_horizontalAxis.Value = offset.x;
			_verticalAxis.Value = offset.y;
		}

		public void OnPointerUp(PointerEventData eventData) {
			_horizontalAxis.Value = 0f;
			_verticalAxis.Value = 0f;
			isOnJoystick = false;
		}
	}
}
