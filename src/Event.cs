using UnityEngine;
using UnityEngine.Events;

/* Parameters: 1 */
public class Event<T> : UnityEvent<T> { }
/* Parameters: 2 */
public class Event<T1, T2> : UnityEvent<T1, T2> { }
/* Parameters: 3 */
public class Event<T1, T2, T3> : UnityEvent<T1, T2, T3> { }
/* Parameters: 4 */
public class Event<T1, T2, T3, T4> : UnityEvent<T1, T2, T3, T4> { }
