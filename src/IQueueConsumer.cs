/*
 * Consumer side of a queue: take one item, reporting success, or read the count.
 */
namespace SpotLib
{
    interface IQueueConsumer<T>
    {
        bool Dequeue(out T item);
        int Count();
    }
}
