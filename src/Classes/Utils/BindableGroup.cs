/*
 * An observable collection tagged with a group key and filled once at construction.
 */
using System.Collections.ObjectModel;

namespace DralaNor.Classes.Utils;

public class BindableGroup<K, T> : ObservableCollection<T>
{
	public K Key { get; private set; }

	public BindableGroup(K key, IEnumerable<T> items)
	{
		Key = key;
		foreach (var item in items)
		{
			// Adding to the inner Items list skips the per-item CollectionChanged notifications.
			Items.Add(item);
		}
	}
}
