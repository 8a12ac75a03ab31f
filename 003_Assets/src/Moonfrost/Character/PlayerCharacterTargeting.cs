/*
 * Works out what the player is pointing at and writes it once per frame into a TargetingMediator
 * that the highlighting and cursor helpers are set to read. Initialize builds the mediator and
 * those helpers, creates a mouse pointer and a fallback pointer, and starts a coroutine. That
 * coroutine waits until CharacterMaster is ready and a map is loaded, then writes Target every
 * frame. Reading Target asks the providers in order and keeps the first active one's holder; in
 * build mode it returns an empty holder instead. Assigning Target moves the selected flag from the
 * old holder to the new one.
 */
using System;
using System.Collections;
using Moonfrost.Character.Actions.Mediators;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.UI;
using Moonfrost.WorldMap;
using UnityEngine;
using IUIStatusProvider = Moonfrost.UI.IUIStatusProvider;

namespace Moonfrost.Character
{
    public class PlayerCharacterTargeting : IGameService
    {
        /// <summary>
        /// Order sets priority: the mouse pointer is asked before the fallback.
        /// </summary>
        private IPointerProvider[] _providers;
        
        private PointerMouse _pointerMouse;

        /// <summary>
        /// This is a fallback for unit-tests and other non-mouse-based pointer targeting applications.
        /// </summary>
        private PointerAheadOfChar _pointerFallback;
        private TargetHighlightingUtility _highlightingUtility;
        private CursorUtility _cursorUtility;
        private TargetingMediator _targetingMediator;
        private PlayerEquipmentMediator _equipmentMediator;
        private IUIStatusProvider _uiStatusProvider;
        private BuildModeService _buildMode;
        /// <summary>
        /// _emptyTarget is returned in build mode without going through the setter, so the
        /// selection flags stay as they were while building.
        /// </summary>
        private PointerTargetHolder _emptyTarget = new PointerTargetHolder(), _target = new PointerTargetHolder();
        public IPointerProvider PointerCursor => _pointerMouse;

        string IGameService.Name => "Targeting";
        public ITargetingDataWriter TargetingDataWriter => _targetingMediator;
        public ITargetingDataReader TargetingDataReader => _targetingMediator;

        /// <summary>
        /// Looked up on first use and cached. While the lookup returns null, it is tried again on
        /// each read.
        /// </summary>
        private BuildModeService _buildModeService
        {
            get
            {
                if (_buildMode == null)
                {
                    _buildMode = ServiceLocator.Active.Get<BuildModeService>();
                }

                return _buildMode;
            }
        }

        private int _framestamp = -1;
        public PointerTargetHolder Target
        {
            get
            {
                if (_framestamp >= Time.frameCount) return _target;
                // In build mode the providers are not asked at all, and the last selected holder
                // stays selected.
                if (_buildModeService != null && _buildModeService.isInBuildMode)
                {
                    return _emptyTarget;
                }
                
                ProcessProviders();
                return _target;
            }
            // Setting the same holder does nothing. Otherwise the old holder, which at first is
            // the one created with the field, is deselected before the new one is selected.
            set
            {
                if (_target == value) return;
                
                _target.SetSelected(false);
                _target = value;
                _target.SetSelected(true);
            }
        }

        /// <summary>
        /// The mediator is created first because the highlighting and cursor helpers are given it
        /// as their data source before the pointers are built.
        /// </summary>
        void IGameService.Initialize(Action<bool> callback)
        {
            _targetingMediator = new TargetingMediator();
            _highlightingUtility = new TargetHighlightingUtility();
            _cursorUtility = new CursorUtility();
            _equipmentMediator = ServiceLocator.Active.Get<PlayerEquipmentService>().EquipmentMediator;
            // UIManager may be missing, in which case a null status provider is passed to
            // PointerMouse.
            _uiStatusProvider = ServiceLocator.Active.Get<UIManager>()?.UIStatusProvider;

            _highlightingUtility.SetTargetingDataSource(_targetingMediator, _equipmentMediator);
            _cursorUtility.SetTargetingDataSource(_targetingMediator);
            _cursorUtility.Initialize();
            InitialisePointerProviders();

            ServiceLocator.Active.Get<CoroutineManager>().StartCoroutine(UpdateTarget());
            callback?.Invoke(true);
        }

        void IGameService.Destroy()
        {
            
        }

        public void SetPlayerCharacterActionMediator(IActionMediatorInfo actionMediatorInfo)
        {
            _highlightingUtility.SetPlayerCharacterActionMediator(actionMediatorInfo);
        }

        private void InitialisePointerProviders()
        {
            _pointerMouse = new PointerMouse(_equipmentMediator, _cursorUtility, _uiStatusProvider);
            _pointerFallback = new PointerAheadOfChar(_equipmentMediator);
            _providers = new IPointerProvider[]
            {
                _pointerMouse,
                _pointerFallback
            };
        }

        /// <summary>
        /// The first active provider wins. If none is active, an error is logged and the previous
        /// target stays in place.
        /// </summary>
        private void ProcessProviders()
        {
            foreach (var provider in _providers)
            {
                if (!provider.IsActive) continue;
                
                Target = provider.TargetHolder;
                
                return;
            }

            Debug.LogError("No pointer provider has been processed");
        }

        private PointerTargetHolder TreatRawTarget(PointerTargetHolder target)
        {
            if (_equipmentMediator.TargetingConfig.TargetsGround.HasValue && _equipmentMediator.TargetingConfig.TargetsGround.Value)
            {
                return target;
            }

            if (target.UseTarget is IContainer {IsEmpty: false} container)
            {
                target.UseTarget = container.Content;
                
                return target;
            }

            return target;
        }

        private IEnumerator UpdateTarget()
        {
            var mapLoader = ServiceLocator.Active.Get<MapLoader>();
            var characterMaster = ServiceLocator.Active.Get<CharacterMaster>();
            
            while (!characterMaster.Ready || !mapLoader.MapToUse) yield return null;
            
            // Reading Target here is what runs the provider polling each frame.
            while (Application.isPlaying)
            {
                TargetingDataWriter.SetTarget(Target);
                yield return null;
            }
        }
    }
}
