/*
 * Wraps a caller-supplied array as an endless ring enumerator with a cursor that advances and
 * wraps around. ShiftNext overwrites the slot under the cursor and then advances, and GetPosition
 * reads relative to the cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class CircularArray<T>: IEnumerator<T>{
    private readonly T[] array;

    private int index = 0;

    public CircularArray(T[] array) {
        this.array = array;
    }

    object IEnumerator.Current {
        get { return Current; }
    }

    #region IEnumerator<T> Members

    public T Current { get; private set; }

    #endregion
    #region IEnumerator Members

    /// <summary>
    /// Never returns false, so enumeration never ends on its own; with length 3 the index goes 1,
    /// 2, 0, 1.
    /// </summary>
    public bool MoveNext() {
        if (++index >= array.Length) {
            index = 0;
        }

        Current = array[index];
        return true;
    }
    #endregion

    public void ShiftNext(T new_elem) {
        array[index] = new_elem;

        this.MoveNext();
    }

    public T GetPosition(int pos) {
        int new_idx = (pos + index) % array.Length;

        return array[new_idx];
    }

    public int GetLength() {
        return array.Length;
    }

    public void Reset() {
        index = 0;
    }

    #region IDisposable Members

    public void Dispose() {
    }

    #endregion
}
