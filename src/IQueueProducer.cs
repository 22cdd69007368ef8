/*
 * Producer side of a queue; the bool tells whether the item was accepted.
 */
namespace SpotLib
{
    interface IQueueProducer<T>
    {
        bool Enqueue(T item);
    }
}
