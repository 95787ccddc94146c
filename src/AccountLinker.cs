/*
 * Links the signed-in game account to a social network identity in two server round trips.
 * ProccessAccountLink first sends a DRY_RUN request through AccountLinkDryRunHandler. The
 * LinkAccountResult that comes back decides whether the link is added directly or whether the
 * player is asked, through a merge or swap popup, which account to keep. DoMainRequest then sends
 * the chosen action through AccountLinkAddHandler. Each handler hooks NetworkManager packets and
 * the disconnect event when it is constructed, and unhooks them before running its DoneHandler or
 * FailHandler, which lead to LinkerSuccessCallback or LinkerCanceledCallback.
 */
using System;
using UnityEngine;

public class AccountLinker {
    /// <summary>
    /// Starts as an empty delegate, like every Action field here, so it can be invoked or extended
    /// with += without a null check.
    /// </summary>
    public Action LinkerSuccessCallback = () => {
    };

    public Action LinkerCanceledCallback = () => {
    };

    /// <summary>
    /// Sends one DRY_RUN request and reports the server's verdict in resultType and resultLevel. It
    /// serves a single request, because its hooks are removed as soon as a result or a disconnect
    /// arrives.
    /// </summary>
    private class AccountLinkDryRunHandler {
        /// <summary>
        /// Stays RESULT_UNKNOWN_ERROR until a result packet arrives, and keeps that value when a
        /// disconnect ends the request.
        /// </summary>
        public LinkAccountResult.ResultType resultType = LinkAccountResult.ResultType.RESULT_UNKNOWN_ERROR;

        public Action DoneHandler = () => {
        };

        public Action FailHandler = () => {
        };

        public string userId;
        public string accessToken;
        public string fullName;
        public int resultLevel;

        public RequestLinkAccount.SocialType socialType;
        
        public AccountLinkDryRunHandler(RequestLinkAccount.SocialType socialType) {
            this.socialType = socialType;
            // Hooks are registered in the constructor, before SendRequest, so they are already in
            // place when the reply comes.
            this.Init();
        }
        
        private void Init() {
            NetworkManager.Instance.AddPacketHook(typeof(LinkAccountResult), OnReceiveLinkAccountResult);
            NetworkManager.Instance.DisconnectHandler += OnDisconnect;
        }

        private void Clear() {
            NetworkManager.Instance.RemovePacketHook(typeof(LinkAccountResult), OnReceiveLinkAccountResult);
            NetworkManager.Instance.DisconnectHandler -= OnDisconnect;
        }

        private void OnReceiveLinkAccountResult(Packet pack) {
            LinkAccountResult result = (LinkAccountResult) pack;
            resultType = result.result;
            resultLevel = result.level;

            // Unhooking before the callbacks means a later result packet or disconnect cannot run
            // this handler a second time. It also lets the callbacks start new requests or drop
            // the connection.
            Clear();
            
            // Only RESULT_UNKNOWN_ERROR counts as failure. RESULT_EXISTS, RESULT_NOT_EXISTS,
            // RESULT_SWAP and any other value go to DoneHandler, and the caller branches on
            // resultType.
            if (result.result == LinkAccountResult.ResultType.RESULT_UNKNOWN_ERROR) {
                FailHandler();
            } else {
                DoneHandler();
            }
        }
        
        private void OnDisconnect() {
            this.Clear();
            FailHandler();
        }
        
        public void SendRequest() {
            // A false return from SendPacket is handled exactly like a lost connection: the hooks
            // are removed and FailHandler runs.
            if (!NetworkManager.Instance.SendPacket(RequestLinkAccount.MakeRequest(socialType, RequestLinkAccount.ActionType.DRY_RUN, userId, accessToken, fullName))) {
                OnDisconnect();
            }
        }
    }
    
    /// <summary>
    /// Performs the chosen link action. Success needs both a RESULT_LINKED result and a GameAccountInfo
    /// packet, in either order.
    /// </summary>
    private class AccountLinkAddHandler {
        /// <summary>
        /// Set when a GameAccountInfo packet arrives. Together with resultOk it makes up the two
        /// halves of the success condition.
        /// </summary>
        private bool receiveGameAccountInfo = false;
        private bool resultOk = false;
            
        public LinkAccountResult.ResultType resultType = LinkAccountResult.ResultType.RESULT_UNKNOWN_ERROR;

        public Action DoneHandler = () => {
        };

        public Action FailHandler = () => {
        };

        public string userId;
        public string accessToken;
        public string fullName;
        public int resultLevel;
        public string resultToken = null;

        private RequestLinkAccount.ActionType actionType;
        private RequestLinkAccount.SocialType socialType;
        
        public AccountLinkAddHandler(RequestLinkAccount.SocialType socialType, RequestLinkAccount.ActionType actionType) {
            this.socialType = socialType;
            this.actionType = actionType;
            this.Init();
        }
        
        private void Init() {
            NetworkManager.Instance.AddPacketHook(typeof(GameAccountInfo), OnReceiveGameAccountInfo);
            NetworkManager.Instance.AddPacketHook(typeof(LinkAccountResult), OnReceiveLinkAccountResult);
            NetworkManager.Instance.DisconnectHandler += OnDisconnect;
        }

        private void Clear() {
            NetworkManager.Instance.RemovePacketHook(typeof(GameAccountInfo), OnReceiveGameAccountInfo);
            NetworkManager.Instance.RemovePacketHook(typeof(LinkAccountResult), OnReceiveLinkAccountResult);
            NetworkManager.Instance.DisconnectHandler -= OnDisconnect;
        }

        private void OnReceiveLinkAccountResult(Packet pack) {
            LinkAccountResult result = (LinkAccountResult) pack;
            resultType = result.result;
            resultLevel = result.level;
            // accountAccessKey may be empty. DoMainRequest treats only a non-empty value as a new
            // access token.
            resultToken = result.accountAccessKey;

            // Any result other than RESULT_LINKED fails at once, without waiting for the account info.
            if (result.result == LinkAccountResult.ResultType.RESULT_LINKED) {
                resultOk = true;
                this.CheckReceiveGameAccountInfo();
            } else {
                Clear();
                FailHandler();
            }
        }

        /// <summary>
        /// Called from both packet handlers, so whichever packet comes last completes the request.
        /// Example: GameAccountInfo arrives first and sets receiveGameAccountInfo, and nothing else
        /// happens; RESULT_LINKED then sets resultOk and DoneHandler runs.
        /// </summary>
        private void CheckReceiveGameAccountInfo() {
            if (receiveGameAccountInfo && resultOk) {
                Clear();
                DoneHandler();
            }
        }

        private void OnReceiveGameAccountInfo(Packet pack) {
            receiveGameAccountInfo = true;
            this.CheckReceiveGameAccountInfo();
        }
        
        private void OnDisconnect() {
            this.Clear();
            FailHandler();
        }

        public void SendRequest() {
            if (!NetworkManager.Instance.SendPacket(RequestLinkAccount.MakeRequest(socialType, actionType, userId, accessToken, fullName))) {
                OnDisconnect();
            }
        }
    }

    /// <summary>
    /// Builds a dry-run handler that carries the social credentials, wires its outcome to the
    /// follow-up actions and then sends it. The result arrives later through packet hooks, not as a
    /// return value.
    /// </summary>
    public void ProccessAccountLink(RequestLinkAccount.SocialType socialType, string userId, string accessToken, string fullName) {
        AccountLinkDryRunHandler accountLinkDryRunHandler = new AccountLinkDryRunHandler(socialType);
        accountLinkDryRunHandler.accessToken = accessToken;
        accountLinkDryRunHandler.userId = userId;
        accountLinkDryRunHandler.fullName = fullName;
        accountLinkDryRunHandler.DoneHandler += () => {
            // A remote account already exists, so the player picks which progress survives. When
            // the local level is higher, both ACCEPT_LOCAL and ACCEPT_REMOTE are offered: local 12
            // and remote 5 gives the three-way popup. Otherwise, equal levels included, only
            // ACCEPT_REMOTE or cancel is offered, as with local 5 and remote 12.
            if (accountLinkDryRunHandler.resultType == LinkAccountResult.ResultType.RESULT_EXISTS) {
                int localLevel = GameBoard.accInfo.level;
                int remoteLevel = accountLinkDryRunHandler.resultLevel;

                if (localLevel > remoteLevel) {
                    AccountMergePopup.Show(localLevel, remoteLevel, () => {
                        DoMainRequest(accountLinkDryRunHandler, RequestLinkAccount.ActionType.ACCEPT_LOCAL);
                    }, () => {
                        DoMainRequest(accountLinkDryRunHandler, RequestLinkAccount.ActionType.ACCEPT_REMOTE);
                    }, () => {
                        LinkerCanceledCallback();
                    });
                } else {
                    AccountMergePopup.Show(remoteLevel, () => {
                        DoMainRequest(accountLinkDryRunHandler, RequestLinkAccount.ActionType.ACCEPT_REMOTE);
                    }, () => {
                        LinkerCanceledCallback();
                    });
                }
            } else if (accountLinkDryRunHandler.resultType == LinkAccountResult.ResultType.RESULT_NOT_EXISTS) {
                // No account is bound to this identity yet, so the link is added without asking.
                DoMainRequest(accountLinkDryRunHandler, RequestLinkAccount.ActionType.ADD);
            } else if (accountLinkDryRunHandler.resultType == LinkAccountResult.ResultType.RESULT_SWAP) {
                // The popup shows the remote level, and the player either confirms SWAP or
                // cancels.
                AccountSwapPopup.Show(accountLinkDryRunHandler.resultLevel, () => {
                    DoMainRequest(accountLinkDryRunHandler, RequestLinkAccount.ActionType.SWAP);
                }, () => {
                    LinkerCanceledCallback();
                });
            }
        };
        accountLinkDryRunHandler.FailHandler += () => {
            LinkerCanceledCallback();
        };

        accountLinkDryRunHandler.SendRequest();
    }

    /// <summary>
    /// Reuses the dry-run handler's social type and credentials, so the real request targets the
    /// same identity the server has just checked.
    /// </summary>
    private void DoMainRequest(AccountLinkDryRunHandler handler, RequestLinkAccount.ActionType actionType) {
        AccountLinkAddHandler accountLinkAddHandler = new AccountLinkAddHandler(handler.socialType, actionType);
        accountLinkAddHandler.accessToken = handler.accessToken;
        accountLinkAddHandler.userId = handler.userId;
        accountLinkAddHandler.fullName = handler.fullName;
        accountLinkAddHandler.DoneHandler += () => {
            // A returned token switches the session to another account. The token is stored, the
            // settings popup is closed, fastReconnect is set and the connection is dropped. The
            // add handler has already unhooked by this point, so this Disconnect does not run its
            // FailHandler. Without a token, only LinkerSuccessCallback runs.
            if (!string.IsNullOrEmpty(accountLinkAddHandler.resultToken)) {
                SettingsManager.userAccessToken = accountLinkAddHandler.resultToken;
                LinkerSuccessCallback();
                SettingsPopup.instance.Close();
                GameStartPanel.fastReconnect = true;
                NetworkManager.Instance.Disconnect();
            } else {
                LinkerSuccessCallback();
            }
        };
        accountLinkAddHandler.FailHandler += () => {
            LinkerCanceledCallback();
        };
        accountLinkAddHandler.SendRequest();
    }
}
