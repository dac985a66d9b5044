/*
 * Routes car cell actions (open map, tap, open map track, still) to callbacks supplied through
 * Init. It also exposes the swipe list settings passed along with them.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Server;
using System;

namespace AutoGRAPHMobile.ViewModels
{
    class ManagerCarCellEvent
    {
        private Action<CarBase> _onClickToMap;
        private Action<CarBase> _onTapped;
        private Action<CarBase> _onClickToMapTrack;
        private Action<CarBase> _onClickStill;
        private SwipeListParam _swipeListParam;
        /// <summary>
        /// Each call replaces all four callbacks and the swipe settings together, and any callback
        /// may be null.
        /// </summary>
        internal void Init(Action<CarBase> onClickToMap, Action<CarBase> onTapped, Action<CarBase> onClickToMapTrack, Action<CarBase> onClickStill, SwipeListParam swipeListParam)
        {
            this._onClickToMap = onClickToMap;
            this._onTapped = onTapped;
            this._onClickToMapTrack = onClickToMapTrack;
            this._onClickStill = onClickStill;
            this._swipeListParam = swipeListParam;
        }

        internal void GoToMap(CarBase carBase)
        {
            // Before Init runs, or when a callback was given as null, each action method does
            // nothing rather than throwing.
            if (_onClickToMap != null)
            {
                _onClickToMap(carBase);
            }
        }

        internal void TappedCell(CarBase carBase)
        {
            if (_onTapped != null)
            {
                _onTapped(carBase);
            }
        }

        internal void GoToMapTrack(CarBase carBase)
        {
            if (_onClickToMapTrack != null)
            {
                _onClickToMapTrack(carBase);
            }
        }

        internal void TappedStill(CarBase carBase)
        {
            if (_onClickStill != null)
            {
                _onClickStill(carBase);
            }
        }

        internal SwipeListParam SwipeListParam { get { return _swipeListParam; } }
    }
}
