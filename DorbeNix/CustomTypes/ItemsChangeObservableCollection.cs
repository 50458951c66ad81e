/*
 * Extends ObservableCollection so that a property change on an element, on a photo of a Dossier
 * element, or on the Categorie of a Photo element raises a Reset collection change. Subscriptions
 * are added when items arrive through a constructor, Add or Replace, and removed on Remove,
 * Replace or Clear, by two helpers that walk the same object graph.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using DorbeNix.Models;

namespace DorbeNix.CustomTypes
{
    /// <summary>
    /// The INotifyPropertyChanged constraint is what makes the unchecked cast in the helpers valid.
    /// </summary>
    public class ItemsChangeObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public ItemsChangeObservableCollection() : base()
        {
        }

        /// <summary>
        /// base(collection) copies the items, and the new List enumerates the source a second time
        /// to subscribe them, so the source must yield the same items on both passes.
        /// </summary>
        public ItemsChangeObservableCollection(IEnumerable<T> collection) : base(collection)                                            
        {
            this.RegisterPropertyChanged(new List<T>(collection));
        }

        public ItemsChangeObservableCollection(List<T> list) : base(list)
        {
            this.RegisterPropertyChanged(list);
        }

        /// <summary>
        /// Subscriptions are updated before the base raises the event, so handlers of an Add
        /// already see the new items wired. Move needs no update.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                this.RegisterPropertyChanged(e.NewItems);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                this.UnRegisterPropertyChanged(e.OldItems);
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                this.UnRegisterPropertyChanged(e.OldItems);
                this.RegisterPropertyChanged(e.NewItems);
            }
            base.OnCollectionChanged(e);
        }

        /// <summary>
        /// Unsubscribes first, because the base raises a Reset whose arguments carry no OldItems,
        /// so OnCollectionChanged could not unhook the items afterwards.
        /// </summary>
        protected override void ClearItems()
        {
            this.UnRegisterPropertyChanged(this);
            base.ClearItems();
        }

        /// <summary>
        /// Goes one level below each element: the Photos a Dossier holds at that moment, or a
        /// Photo's Categorie. Null entries are skipped.
        /// </summary>
        private void RegisterPropertyChanged(IList items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                INotifyPropertyChanged item = (INotifyPropertyChanged)items[i];
                if (item != null)
                {
                    item.PropertyChanged += Item_PropertyChanged;
                    if (item is Dossier)
                    {
                        for (int j = 0; j < ((Dossier)item).Photos.Count; j++)
                        {
                            Photo photo = ((Dossier)item).Photos[j];
                            photo.PropertyChanged += Item_PropertyChanged;
                        }
                    }
                    else if (item is Photo)
                    {
                        ((Photo)item).Categorie.PropertyChanged += Item_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors RegisterPropertyChanged and must walk the same graph; otherwise handlers stay
        /// attached and keep raising Reset on this collection.
        /// </summary>
        private void UnRegisterPropertyChanged(IList items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                INotifyPropertyChanged item = (INotifyPropertyChanged)items[i];
                if (item != null)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                    if (item is Dossier)
                    {
                        for (int j = 0; j < ((Dossier)item).Photos.Count; j++)
                        {
                            Photo photo = ((Dossier)item).Photos[j];
                            photo.PropertyChanged -= Item_PropertyChanged;
                        }
                    }
                    else if (item is Photo)
                    {
                        ((Photo)item).Categorie.PropertyChanged -= Item_PropertyChanged;
                    }
                }
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Calls the base directly, so this Reset skips the subscription logic in the override;
            // Reset arguments carry no items.
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
