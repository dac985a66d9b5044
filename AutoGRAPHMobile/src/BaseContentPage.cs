/*
 * Base page that owns at most one child page it opened, logs navigation, and disposes that child
 * when this page appears again or is itself disposed. It also opens or closes the master pane on
 * tablets and pushes pages while logging the result.
 */
using System;
using Xamarin.Forms;

using AutoGRAPHMobile.Classes.Maps;
using AutoGRAPHMobile.Logs;
using AutoGRAPHMobile.ViewModels;
using XamarinLibrary.Logs;
using System.Threading.Tasks;

namespace AutoGRAPHMobile
{
	public class BaseContentPage : ContentPage, IDisposable
	{
		protected bool _disposed = false;
		protected MainPageCS _masterDetail;
		/// <summary>
		/// Child page opened from this one; it is disposed and cleared on the next OnAppearing or
		/// on Dispose.
		/// </summary>
		protected BaseContentPage _childPage;
		private protected Account _account;

		// Глобальный размер карты на странице карты объекта
		private protected IMapPage _globalMapPage;

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Returning from the child page raises OnAppearing here, so the child is disposed once
			// it is no longer on screen.
			ClearChildPage();
		}

		/// <summary>
		/// Virtual so subclasses can log against another parent page or release more state.
		/// </summary>
		protected virtual void ClearChildPage()
		{
			ClearChildPage(this);
		}

		protected void ClearChildPage(Page parent)
		{
			if(_childPage != null)
			{
				LogUtility.NavigationLogging(_childPage.GetType().Name, parent, ChangeUiActionType.close);

				_childPage.Dispose();
				_childPage = null;
			}
		}

		public virtual void Dispose()
		{
			if (!_disposed)
			{
				// The flag is set before the child is cleared, so repeated Dispose calls do
				// nothing.
				_disposed = true;
				ClearChildPage();
			}
		}

		/// <summary>
		/// Opens the master pane only on tablets; phones keep their current state.
		/// </summary>
		protected void MasterDetailPresentedTrueTablet()
		{
			if(_masterDetail != null)
			{
				// На iPhone не делаем закрытия мастера для кнопок сообщение, объект и пр.
				if (Device.Idiom == TargetIdiom.Tablet)
					_masterDetail.IsPresented = true;
			}
		}

		protected void MasterDetailPresentedFalseTablet()
		{
			if(_masterDetail != null)
			{
				// На iPhone не закрываем мастер для кнопок сообщение, объект и пр.
				// A master pinned beside the detail (split, landscape) cannot be hidden.
				if (Device.Idiom == TargetIdiom.Tablet && _masterDetail.CanChangeIsPresented)
					_masterDetail.IsPresented = false;
			}
		}

		protected void NavigationLogging(string element, ChangeUiActionType navigationType)
		{
			LogUtility.NavigationLogging(element, this, navigationType);
		}

		protected void NavigationPushAsync(Page contentPage)
		{
			NavigationPushAsync(this, contentPage);
		}

		protected void NavigationPushAsync(Page parent, Page contentPage)
		{
			// Fire-and-forget: the caller does not await. The continuation runs on the caller's
			// synchronization context, and a push failure is logged with its message rather than
			// rethrown.
			parent.Navigation.PushAsync(contentPage).ContinueWith((resPush) =>
			{
				var ex = resPush?.Exception;
				if (ex != null)
					LogUtility.NavigationLogging(contentPage.GetType().Name, parent, ChangeUiActionType.open, ex.Message);
				else
					LogUtility.NavigationLogging(contentPage.GetType().Name, parent, ChangeUiActionType.open);
			},
			TaskScheduler.FromCurrentSynchronizationContext());
		}

	}
}
