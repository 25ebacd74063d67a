/*
 * Priority queue contract for the AStar namespace: push, pop, peek and update by int.
 */
namespace AStar
{
    public interface IPriorityQueue<T>
    {
        int Push(T item);
        T Pop();
        T Peek();
        void Update(int i);
    }
}
