namespace Spine {
	/// <summary>
	/// Keys after lastTime up to time are applied. Alpha mixes the result with the current pose,
	/// where 1 applies it fully.
	/// </summary>
	public interface Timeline {
		/// <param name="time">The time within the animation. Most timelines find the key before and the key after this time
		/// so they can interpolate between the keys.</param>
		/// <param name="events">May be null to ignore fired events. This can be useful for timelines you know do not fire
		/// events, eg, <see cref="ScaleTimeline"/>.</param>
		void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
	}	
}
