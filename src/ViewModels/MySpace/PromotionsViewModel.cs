/*
 * Exposes the promotions held by PromotionPersistentDataStore, read once when the view model is
 * built. The class raises no change notifications, so the list is not refreshed afterwards.
 */
using DralaNor.Models;
using DralaNor.Services;
using Microsoft.Maui.Controls;
using System.Collections.Generic;

namespace DralaNor.ViewModels.MySpace
{
    public class PromotionsViewModel
    {
        private PromotionPersistentDataStore promotionPersistentDataStore;
        public List<Promotion> promotions { get; set; } = new List<Promotion>();

        public PromotionsViewModel()
        {
            RenderComponents();
        }

        private void RenderComponents()
        {
            promotionPersistentDataStore = DependencyService.Get<PromotionPersistentDataStore>();
            promotions = promotionPersistentDataStore.GetPromotions();

        }
    }
}
