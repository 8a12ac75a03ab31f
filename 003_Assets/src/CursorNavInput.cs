/*
 * Turns the pointer's world position into a planar movement direction while cursor navigation is
 * active. StartCursorNav restarts a coroutine on the shared CoroutineManager that, at each frame
 * end, measures the offset from the character to the cursor and raises OnCursorNavDirection with a
 * unit vector, or zero inside the distance threshold. Any input change reported by the mediator
 * calls StopCursorNav, which clears both flags and stops the coroutine.
 */
using System;
using System.Collections;
using Moonfrost.Character;
using Moonfrost.Services;
using UnityEngine;

public class CursorNavInput {
    public event Action<Vector2> OnCursorNavDirection;

    private const float DIST_TRESHOLD = 0.3f;

    private IInputDataMediatorInfo _mediator;
    private CoroutineManager _coroutineManager;
    private PlayerCharacterTargeting _playerCharacterTargeting;
    
    private bool _isCursorNavInCharge;
    private Coroutine _moveProcess;
    private bool _canStartMovement;

    public CursorNavInput(IInputDataMediatorInfo mediator) {
        _coroutineManager = ServiceLocator.Active.Get<CoroutineManager>();
        _playerCharacterTargeting = ServiceLocator.Active.Get<PlayerCharacterTargeting>();
        
        _mediator = mediator;
        _mediator.OnInputChanged += StopCursorNav;
    }

    public void StartCursorNav(bool held) {
        if(_moveProcess != null) {
            _coroutineManager.StopCoroutine(_moveProcess);
        }
        
        _isCursorNavInCharge = true;
        // A press without hold leaves movement gated until the loop finds no interaction target
        // under the cursor.
        _canStartMovement |= held;
        _moveProcess = _coroutineManager.StartCoroutine(CursorNavigationProcess());
    }

    public void StopCursorNav(bool breakQueue) {
        _isCursorNavInCharge = false;
        _canStartMovement = false;
        
        if(_moveProcess != null) {
            _coroutineManager.StopCoroutine(_moveProcess);
        }

        _moveProcess = null;
    }
    
    private IEnumerator CursorNavigationProcess() {
        while(_isCursorNavInCharge) {
            // Once true, the flag stays true for the rest of this run, so moving over a target
            // later does not halt movement already started.
            _canStartMovement = _canStartMovement || _playerCharacterTargeting.PointerCursor.TargetHolder.InteractionTarget == null;
            
            if(_canStartMovement) {
                if(_playerCharacterTargeting.PointerCursor.WorldPosition.HasValue) {
                    // Height is ignored: character at (0,0,0) and cursor at (0.1,5,0.2) give
                    // (0.1,0.2), magnitude about 0.22, below 0.3, so zero is sent.
                    var offset = _playerCharacterTargeting.PointerCursor.WorldPosition.Value - _mediator.CharacterInformation.position;
                    var dir = new Vector2(offset.x, offset.z);
                    
                    if(dir.magnitude < DIST_TRESHOLD) {
                        dir = Vector2.zero;
                    }
                    else {
                        dir = dir.normalized;
                    }
                    
                    OnCursorNavDirection?.Invoke(dir.normalized);
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }
}
