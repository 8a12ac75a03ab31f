/*
 * Guides a character along a NavMesh path by sending horizontal move directions; it moves nothing
 * itself. ReceiveNavMeshTarget snaps the start and the target onto the mesh, computes a path, and
 * starts a coroutine on the shared CoroutineManager that walks the list of corners. Each frame the
 * coroutine reports the direction to the current corner through OnNavMeshDirection, and it moves
 * on once the character is within 0.3 units. A finished walk sends a zero direction. StopNavMesh,
 * which also runs whenever the mediator reports an input change, cancels the walk early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Moonfrost.Services;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;

namespace Moonfrost.Character
{
    public class NavMeshInput
    {
        /// <summary>
        /// World-unit distance at which a corner counts as reached. A new target must also be at
        /// least this far from the character.
        /// </summary>
        private const float DIST_TRESHOLD = 0.3f;
        
        private List<Vector3> _corners = new List<Vector3>();
        private NavMeshPath _navMeshPath;
        private IInputDataMediatorInfo _mediator;
        private CoroutineManager _coroutineManager;
        private bool _isNavMeshInCharge;
        private NavMeshHit _hit;
        private Vector3 _tempStartPosition;
        private Vector3 _reDeterminedPosition;
        private Vector3 _tempMoveDirV3;
        private Vector2 _tempMoveDirV2;
        private bool _pathFound;
        private Coroutine _navMeshMoveProcess;

        private int _cornerIndex;
        private Vector3 _indexTarget;

        public event Action<Vector2, bool> OnNavMeshDirection;
        public bool IsNavMeshInCharge => _isNavMeshInCharge;

        public NavMeshInput(IInputDataMediatorInfo mediator)
        {
            _coroutineManager = ServiceLocator.Active.Get<CoroutineManager>();
            _mediator = mediator;
            _navMeshPath = new NavMeshPath();
            _isNavMeshInCharge = false;
            _mediator.OnInputChanged += StopNavMesh;
        }

        /// <summary>
        /// The breakQueue flag is not read. A walk cancelled here gets no closing zero direction,
        /// unlike a walk that reaches its end.
        /// </summary>
        public void StopNavMesh(bool breakQueue)
        {
            if(!_isNavMeshInCharge) return;
            
            _isNavMeshInCharge = false;
            if(_navMeshMoveProcess != null) _coroutineManager.StopCoroutine(_navMeshMoveProcess);
            _navMeshMoveProcess = null;
        }
        
        public void ReceiveNavMeshTarget(Vector3 target)
        {
            _corners.Clear();
            
            _tempStartPosition = _mediator.CharacterInformation.position;
            _reDeterminedPosition = DeterminePosition(target);

            // The target is compared after snapping. DeterminePosition returns the character's own
            // position when no mesh lies within 1.5 units, so such a target is also rejected here.
            if ((_reDeterminedPosition - _tempStartPosition).magnitude < DIST_TRESHOLD)
            {
                Debug.LogWarning($"[NavMesh] Exit Recieve. Is not Far \n target : {target}");
                return;
            }

            // The start is snapped only after the distance check, so that check uses the
            // character's raw position.
            _tempStartPosition = DeterminePosition(_tempStartPosition);
            _pathFound = NavMesh.CalculatePath(_tempStartPosition, _reDeterminedPosition, NavMesh.AllAreas, _navMeshPath);

            if (!_pathFound)
            {
                Debug.LogWarning($"[NavMesh] Exit Recieve. Path Not Found");
                return;
            }
            
            // If snapping moved the start point, that point is put first so the character walks
            // onto the mesh before following the path.
            if (_tempStartPosition != _mediator.CharacterInformation.position)
            {
                _corners.Add(_tempStartPosition);
            }
            
            _corners.AddRange(_navMeshPath.corners);
            
            _isNavMeshInCharge = true;
            // A walk that is already running is stopped before the new coroutine starts.
            if(_navMeshMoveProcess != null) _coroutineManager.StopCoroutine(_navMeshMoveProcess);
            _navMeshMoveProcess = _coroutineManager.StartCoroutine(NavMeshProcess());
        }

        private IEnumerator NavMeshProcess()
        {
            // With no corners the index is -1 and the snapped target is walked directly. The next
            // step then raises the index to 0, finds no corner, sees it is already at the target
            // and ends.
            _cornerIndex = _corners.Count == 0? -1 : 0;
            _indexTarget = _cornerIndex == -1? _reDeterminedPosition : _corners[_cornerIndex];

            while (_isNavMeshInCharge)
            {
                // Each direction is sent after waiting for the end of a frame, so the first
                // direction comes one frame after the walk starts.
                while ((_indexTarget - _mediator.CharacterInformation.position).magnitude > DIST_TRESHOLD)
                {
                    yield return new WaitForEndOfFrame();
                    OnNavMeshDirection?.Invoke(GetMoveDirection(_indexTarget), false);
                    
                }
                
                NextTargetProcessing();
            }
        }

        /// <summary>
        /// After the last corner, the walk heads to the snapped target if it differs from that
        /// corner; this is the only direction sent with true. Example: for corners [A, B] where B
        /// equals the target, the index reaches 2, the distance is zero, and the walk stops with
        /// Vector2.zero.
        /// </summary>
        private void NextTargetProcessing()
        {
            _cornerIndex++;
            
            if (_cornerIndex < _corners.Count)
            {
                _indexTarget = _corners[_cornerIndex];
                    return;
            }

            if (Vector3.Distance(_indexTarget, _reDeterminedPosition) != 0)
            {
                _indexTarget = _reDeterminedPosition;
                OnNavMeshDirection?.Invoke(GetMoveDirection(_indexTarget), true);
                    return;
            }
            
            
            _isNavMeshInCharge = false;
            OnNavMeshDirection?.Invoke(Vector2.zero, false);

        }

        /// <summary>
        /// Maps world X and Z onto the 2D x and y. The vector is normalized in 3D first, so a
        /// height difference shortens it. Example: a difference of (0,3,4) gives (0,0.6,0.8), so
        /// the result is (0,0.8) with length 0.8.
        /// </summary>
        private Vector2 GetMoveDirection(Vector3 target)
        {
            _tempMoveDirV3 = target - _mediator.CharacterInformation.position;
            _tempMoveDirV3.Normalize();

            _tempMoveDirV2.x = _tempMoveDirV3.x;
            _tempMoveDirV2.y = _tempMoveDirV3.z;
            
            return _tempMoveDirV2;
        }

        /// <summary>
        /// Tries a 0.5 radius, then a 1.5 radius, and otherwise falls back to the character's
        /// current position.
        /// </summary>
        private Vector3 DeterminePosition(Vector3 target)
        {
            var b = NavMesh.SamplePosition(target, out _hit, .5f, NavMesh.AllAreas);
            if(!b) b = NavMesh.SamplePosition(target, out _hit, 1.5f, NavMesh.AllAreas);
            if(!b) return _mediator.CharacterInformation.position;
            
            return _hit.position;
        }
    }
}
