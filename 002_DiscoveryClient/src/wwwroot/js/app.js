// The page functions that the client calls by name through JS interop, and the window listeners
// that feed the client's [JSInvokable] handlers. Third-party scripts (chat, tags, cookie law,
// payment, video, tutorial libraries) are not fetched: their functions do nothing visible.
(function () {
    'use strict';

    const clientAssembly = 'Discovery.Client';
    const businessLogicAssembly = 'Discovery.BusinessLogic';

    const byId = id => (id ? document.getElementById(id) : null);
    const callStatic = (assembly, method, ...args) => {
        if (window.DotNet) {
            DotNet.invokeMethodAsync(assembly, method, ...args).catch(e => console.warn(method, e));
        }
    };
    const callRef = (ref, method, ...args) => {
        if (ref) {
            return ref.invokeMethodAsync(method, ...args).catch(e => console.warn(method, e));
        }
        return Promise.resolve();
    };
    const rect = element => {
        if (!element) {
            return { x: 0, y: 0, width: 0, height: 0, top: 0, left: 0, right: 0, bottom: 0 };
        }
        const r = element.getBoundingClientRect();
        return { x: r.x, y: r.y, width: r.width, height: r.height, top: r.top, left: r.left, right: r.right, bottom: r.bottom };
    };
    const header = () => document.querySelector('header, .top-nav, .main-header');

    // Settings of the client, read once (ManageSaasUrl for the folder launcher).
    let settings = {};
    fetch('appsettings.json').then(r => (r.ok ? r.json() : {})).then(s => { settings = s || {}; }).catch(() => { });

    // ---- Chat, tags, cookie consent: third-party, not fetched ----
    window.setIAdvizeConfig = function (sid, lang) {
        window.iAdvizeConfig = { sid: sid, lang: lang };
    };
    window.loadIAdvizeScript = function () { };
    window.updateIdzCustomData = function (lastName, firstName, ...rest) {
        window.idzCustomData = { lastName: lastName, firstName: firstName, more: rest };
    };
    window.launchGTM = function (environment, auth, code) {
        window.dataLayer = window.dataLayer || [];
        window.dataLayer.push({ event: 'portal.start', environment: environment });
    };
    window.shoowCookiePopup = function () { };
    window.createCookie = function (name, value, days) {
        const expires = new Date(Date.now() + (Number(days) || 0) * 864e5).toUTCString();
        document.cookie = `${encodeURIComponent(name)}=${encodeURIComponent(value)}; expires=${expires}; path=/; SameSite=Lax`;
    };

    // Loads a script of the page's own origin; other origins are not fetched.
    window.loadScript = function (url, attributes) {
        if (!url) {
            return;
        }
        const target = new URL(url, document.baseURI);
        if (target.origin !== window.location.origin || document.querySelector(`script[src="${target.href}"]`)) {
            return;
        }
        const script = document.createElement('script');
        script.src = target.href;
        Object.entries(attributes || {}).forEach(([k, v]) => script.setAttribute(`data-${k}`, v));
        document.body.appendChild(script);
    };

    // The CMS style sheet, from the CMS host (the server serves it at css/cms.css).
    window.LoadCssCms = function (host) {
        if (!host || document.getElementById('cms-css')) {
            return;
        }
        const link = document.createElement('link');
        link.id = 'cms-css';
        link.rel = 'stylesheet';
        link.href = new URL('css/cms.css', host).href;
        document.head.appendChild(link);
    };

    // ---- Payment form: third-party, not fetched ----
    window.setupScript = function () { };
    window.setupCreditCardPaymentForm = function () { };
    window.removeCreditCardPaymentForm = function () { };
    window.setupUpdateCreditCardForm = function () { };
    window.removeUpdateCreditCardForm = function () { };
    window.showKrToolbar = function () { };
    window.hideKrToolbar = function () {
        document.querySelectorAll('.kr-toolbar, #kr-toolbar').forEach(e => e.remove());
    };

    // ---- Video: third-party player, not fetched ----
    window.setupYoutubePlayer = function () { };

    // ---- Media queries (ZalnoMex MediaQueriesService) ----
    const widthListeners = new Set();
    window.registerMediaQueriesListener = function (dotNetRef) {
        widthListeners.add(dotNetRef);
        return window.innerWidth;
    };

    // ---- Window listeners feeding the client's static [JSInvokable] handlers ----
    let lastScrollY = window.scrollY;
    let ctrlDown = false;
    window.addEventListener('resize', () => {
        widthListeners.forEach(ref => callRef(ref, 'OnWidthChanged', window.innerWidth));
        callStatic(clientAssembly, 'OnWindowResize', rect(document.documentElement));
    });
    window.addEventListener('click', e => callStatic(clientAssembly, 'OnWindowClick', { x: e.clientX, y: e.clientY }));
    window.addEventListener('scroll', () => {
        const y = window.scrollY;
        callStatic(clientAssembly, 'OnScroll', y, y > lastScrollY);
        lastScrollY = y;
    }, { passive: true });
    document.addEventListener('scroll', e => {
        const element = e.target;
        if (element && element !== document && element.id) {
            const previous = element._lastScrollTop || 0;
            callStatic(clientAssembly, 'OnElementScroll', element.id, element.scrollTop, element.scrollTop > previous);
            element._lastScrollTop = element.scrollTop;
        }
    }, { capture: true, passive: true });
    // The capturing listener above reports every element's scroll: binding one has nothing more to do.
    window.bindElementScroll = window.unbindElementScroll = function () { };
    window.addEventListener('keydown', e => {
        if (e.key === 'Control' && !ctrlDown) {
            ctrlDown = true;
            callStatic(clientAssembly, 'OnCtrlPressed');
        }
    });
    window.addEventListener('keyup', e => {
        if (e.key === 'Control' && ctrlDown) {
            ctrlDown = false;
            callStatic(clientAssembly, 'OnCtrlReleased');
        }
    });

    // ---- Scrolling and layout ----
    window.getHeaderHeight = function () {
        const h = header();
        return h ? Math.round(h.getBoundingClientRect().height) : 0;
    };
    window.foldUpMainHeader = function () {
        const h = header();
        if (h) {
            h.classList.add('folded');
        }
    };
    window.scrollToTop = function (element) {
        if (element && element.scrollTo) {
            element.scrollTo({ top: 0, behavior: 'smooth' });
        } else {
            window.scrollTo({ top: 0, behavior: 'smooth' });
        }
    };
    window.ScrollToTop = window.scrollToTop;
    window.ScrollToId = function (id) {
        const element = byId(decodeURIComponent(id || ''));
        if (element) {
            element.scrollIntoView({ behavior: 'smooth' });
        }
    };

    // Scrolls so that the element (an id, or the container's own top) sits offset pixels below the
    // top of the container (the window when none is given).
    function scrollElementToY(element, container, offset, behavior) {
        if (!element) {
            return;
        }
        // The container may come as a query selector (ErrorScrollerHandle) or an element.
        container = typeof container === 'string' ? document.querySelector(container) : container;
        const scroller = container || window;
        const base = container ? container.getBoundingClientRect().top - container.scrollTop : -window.scrollY;
        const top = element.getBoundingClientRect().top - base - (Number(offset) || 0);
        scroller.scrollTo({ top: top, behavior: behavior || 'smooth' });
    }
    // extra: more pixels kept above the element (a fixed header's height).
    window.scrollToY = function (id, container, offset, extra, behavior) {
        scrollElementToY(byId(id), container, (Number(offset) || 0) + (Number(extra) || 0), behavior);
    };
    window.scrollToYByQuerySelector = function (selector, container, offset, extra, behavior) {
        scrollElementToY(selector ? document.querySelector(selector) : null, container, (Number(offset) || 0) + (Number(extra) || 0), behavior);
    };
    window.getElementBoundingRect = element => rect(element);
    window.getElementBoundingRectByQuerySelector = selector => rect(selector ? document.querySelector(selector) : null);

    window.RegisterBackToTopButton = function (element) {
        if (!element) {
            return;
        }
        const update = () => element.classList.toggle('visible', window.scrollY > window.innerHeight / 2);
        window.addEventListener('scroll', update, { passive: true });
        update();
    };

    // Anchors "#x" of CMS content scroll inside the page instead of changing the route.
    window.ModifyHrefAnchor = function () {
        document.querySelectorAll('a[href^="#"]:not([data-anchor-done])').forEach(a => {
            a.setAttribute('data-anchor-done', '');
            a.addEventListener('click', e => {
                e.preventDefault();
                window.scrollToY(a.getAttribute('href').substring(1), null, window.getHeaderHeight());
            });
        });
    };

    // Full-page components (Unauthorized, Page404) learn when their background (their <img>) has loaded
    // (never, when it is missing) and when their size changes.
    window.registerFullPageComponent = function (dotNetRef, container) {
        if (!container) {
            return;
        }
        const background = container.querySelector('img.full-bg-img');
        const match = /url\(["']?([^"')]+)["']?\)/.exec(getComputedStyle(container).backgroundImage || '');
        const src = background ? background.getAttribute('src') : match && match[1];
        if (src) {
            const img = new Image();
            img.onload = () => callRef(dotNetRef, 'OnBackgroudImageLoaded');
            img.src = src;
        }
        if (window.ResizeObserver) {
            new ResizeObserver(() => callRef(dotNetRef, 'OnContainerResized')).observe(container);
        }
    };

    // ---- Carousel ----
    window.getCarouselWidth = function (id) {
        const element = byId(id);
        return element ? element.getBoundingClientRect().width : 0;
    };
    window.getCarouselItemDimensions = function (id) {
        const element = byId(id);
        if (!element) {
            return [];
        }
        const track = element.querySelector('.carousel-items, .items') || element;
        return Array.from(track.children).map(child => {
            const r = child.getBoundingClientRect();
            return { width: r.width, height: r.height };
        });
    };
    window.changeCarouselPosition = function (id, leftOffset) {
        const element = byId(id);
        if (!element) {
            return;
        }
        const track = element.querySelector('.carousel-items, .items') || element.firstElementChild;
        if (track) {
            track.style.transition = 'transform .3s ease';
            track.style.transform = `translateX(${-(Number(leftOffset) || 0)}px)`;
        }
    };

    // ---- Charts: plain SVG ----
    const svgNs = 'http://www.w3.org/2000/svg';
    const svg = (name, attributes) => {
        const element = document.createElementNS(svgNs, name);
        Object.entries(attributes || {}).forEach(([k, v]) => element.setAttribute(k, v));
        return element;
    };
    const pick = (object, ...names) => {
        for (const name of names) {
            if (object && object[name] !== undefined) {
                return object[name];
            }
        }
        return undefined;
    };

    window.setupCircularChart = function (id, data) {
        const element = byId(id);
        if (!element || !data) {
            return;
        }
        const slices = pick(data, 'slices', 'Slices') || [];
        const colors = pick(data, 'colors', 'Colors') || [];
        const total = slices.reduce((sum, s) => sum + (Number(pick(s, 'value', 'Value')) || 0), 0);
        const inner = (Number(pick(data, 'innerRadiusPercent', 'InnerRadiusPercent')) || 60) / 100;
        const chart = svg('svg', { viewBox: '-1 -1 2 2', width: '100%', height: '100%', role: 'img' });
        let angle = -Math.PI / 2;
        slices.forEach((slice, i) => {
            const value = Number(pick(slice, 'value', 'Value')) || 0;
            if (total <= 0 || value <= 0) {
                return;
            }
            const sweep = (value / total) * Math.PI * 2;
            const end = angle + Math.min(sweep, Math.PI * 2 - 1e-4);
            const large = sweep > Math.PI ? 1 : 0;
            const p = (r, a) => `${r * Math.cos(a)} ${r * Math.sin(a)}`;
            const path = svg('path', {
                d: `M ${p(1, angle)} A 1 1 0 ${large} 1 ${p(1, end)} L ${p(inner, end)} A ${inner} ${inner} 0 ${large} 0 ${p(inner, angle)} Z`,
                fill: colors[i % Math.max(colors.length, 1)] || '#888',
            });
            const title = svg('title');
            title.textContent = `${pick(slice, 'label', 'Label') || ''}: ${value}`;
            path.appendChild(title);
            chart.appendChild(path);
            angle += sweep;
        });
        element.replaceChildren(chart);
        const legend = byId('disco-chart-legend_' + id);
        if (legend) {
            legend.replaceChildren(...slices.map((slice, i) => {
                const item = document.createElement('div');
                item.className = 'legend-item';
                item.innerHTML = `<span class="swatch" style="background:${colors[i % Math.max(colors.length, 1)] || '#888'}"></span>`;
                item.append(`${pick(slice, 'legend', 'Legend') || pick(slice, 'label', 'Label') || ''}`);
                return item;
            }));
        }
    };

    window.setupColumnChart = function (id, data) {
        const element = byId(id);
        if (!element || !data) {
            return;
        }
        const series = pick(data, 'series', 'Series') || [];
        const labels = pick(data, 'labels', 'Labels') || [];
        const colors = pick(data, 'colors', 'Colors') || [];
        const numberOf = v => (typeof v === 'number' ? v : Number(pick(v, 'value', 'Value', 'y', 'Y')) || 0);
        const max = Math.max(1, ...series.flatMap(s => (pick(s, 'values', 'Values') || []).map(numberOf)));
        const groupWidth = 100 / Math.max(series.length, 1);
        const barWidth = groupWidth / (Math.max(labels.length, 1) + 1);
        const chart = svg('svg', { viewBox: '0 0 100 60', width: '100%', height: '100%', preserveAspectRatio: 'none', role: 'img' });
        series.forEach((serie, g) => {
            (pick(serie, 'values', 'Values') || []).forEach((v, i) => {
                const height = (numberOf(v) / max) * 50;
                const bar = svg('rect', {
                    x: g * groupWidth + (i + 0.5) * barWidth, y: 52 - height, width: barWidth * 0.9, height: height,
                    fill: colors[i % Math.max(colors.length, 1)] || '#4a7bd0',
                });
                const title = svg('title');
                title.textContent = `${labels[i] || ''}: ${numberOf(v)}`;
                bar.appendChild(title);
                chart.appendChild(bar);
            });
            const text = svg('text', { x: g * groupWidth + groupWidth / 2, y: 58, 'font-size': 3, 'text-anchor': 'middle' });
            text.textContent = pick(serie, 'xAxisLabel', 'XAxisLabel') || '';
            chart.appendChild(text);
        });
        element.replaceChildren(chart);
    };

    // ---- Inputs ----
    window.focusInput = id => { const e = byId(id); if (e) { e.focus(); } };
    window.blurInput = id => { const e = byId(id); if (e) { e.blur(); } };
    window.changeInputType = (element, type) => { if (element) { element.type = type; } };
    window.getInputValue = element => (element ? element.value : null);

    // Keeps only the accepted characters while typing.
    const inputFilters = new Map();
    window.registerInput = function (element, acceptedChars) {
        if (!element || !acceptedChars) {
            return;
        }
        const filter = () => {
            const kept = Array.from(element.value).filter(c => acceptedChars.includes(c)).join('');
            if (kept !== element.value) {
                element.value = kept;
                element.dispatchEvent(new Event('change', { bubbles: true }));
            }
        };
        element.addEventListener('input', filter);
        inputFilters.set(element, filter);
    };
    window.unregisterInput = function (element) {
        const filter = inputFilters.get(element);
        if (filter) {
            element.removeEventListener('input', filter);
            inputFilters.delete(element);
        }
    };

    // Sends each keystroke of the element with this id to OnInputEvent.
    window.inputTextRegister = function (dotNetRef, id) {
        const element = byId(id) || document.querySelector(`[name="${id}"]`);
        if (element && !element._inputTextRegistered) {
            element._inputTextRegistered = true;
            element.addEventListener('input', () => callRef(dotNetRef, 'OnInputEvent', element.value));
        }
    };

    // The new password field reports each keystroke to OnInput (strength rules).
    let passwordInput = null;
    const onPasswordInput = e => callRef(passwordInput && passwordInput.ref, 'OnInput', e.target.value);
    window.registerNewPasswordInput = function (dotNetRef, id) {
        window.unregisterNewPasswordInput();
        const element = byId(id);
        if (element) {
            passwordInput = { ref: dotNetRef, element: element };
            element.addEventListener('input', onPasswordInput);
        }
    };
    window.unregisterNewPasswordInput = function () {
        if (passwordInput) {
            passwordInput.element.removeEventListener('input', onPasswordInput);
            passwordInput = null;
        }
    };

    // Drop-down lists (autocomplete, select, phone): arrows move the highlighted option, Enter
    // picks it through OnDataListEnterKey.
    let dataList = null;
    const options = () => (dataList && dataList.list ? Array.from(dataList.list.querySelectorAll('.option')) : []);
    const highlight = index => {
        const all = options();
        all.forEach((o, i) => o.classList.toggle('hover', i === index));
        if (dataList) {
            dataList.index = index;
        }
        if (all[index]) {
            all[index].scrollIntoView({ block: 'nearest' });
        }
    };
    const onDataListKey = e => {
        if (!dataList) {
            return;
        }
        const count = options().length;
        if (e.key === 'ArrowDown' && count) {
            e.preventDefault();
            highlight(Math.min(dataList.index + 1, count - 1));
        } else if (e.key === 'ArrowUp' && count) {
            e.preventDefault();
            highlight(Math.max(dataList.index - 1, 0));
        } else if (e.key === 'Enter' && dataList.index >= 0) {
            e.preventDefault();
            callRef(dataList.ref, 'OnDataListEnterKey', dataList.index);
        }
    };
    function openDataList(dotNetRef, id, listSelector, skipCssOverflow) {
        closeDataList();
        const input = byId(id);
        dataList = { ref: dotNetRef, input: input, list: document.querySelector(listSelector), index: -1 };
        if (input) {
            input.addEventListener('keydown', onDataListKey);
        }
        if (!skipCssOverflow) {
            document.body.classList.add('datalist-open');
        }
    }
    function closeDataList() {
        if (dataList && dataList.input) {
            dataList.input.removeEventListener('keydown', onDataListKey);
        }
        dataList = null;
        document.body.classList.remove('datalist-open');
    }
    window.onInputAutocompleteFocused = (ref, id, skip) => openDataList(ref, id, `[data-autocompletedatalist="${id}"]`, skip);
    window.onInputAutocompleteBlured = closeDataList;
    window.onInputSelectFocused = (ref, id, skip) => openDataList(ref, id, `[data-selectinputdatalist="${id}"]`, skip);
    window.onInputSelectBlured = closeDataList;
    window.onInputPhoneFocused = id => {
        const element = byId(id) || document.querySelector(`[data-phoneinput="${id}"]`);
        if (element) {
            element.classList.add('focused');
        }
    };
    window.onInputPhoneBlured = () => document.querySelectorAll('.focused[data-phoneinput], input.focused').forEach(e => e.classList.remove('focused'));
    window.onInputWithDataListMouseEnterItem = index => highlight(index);
    window.onInputWithDataListMouseLeaveItem = index => {
        if (dataList && dataList.index === index) {
            highlight(-1);
        }
    };
    window.selectItem = index => { const o = options()[index]; if (o) { o.classList.add('selected'); } };
    window.unselectItem = index => { const o = options()[index]; if (o) { o.classList.remove('selected'); } };
    window.registerAutocompleteInput = id => { const e = byId(id); if (e) { e.setAttribute('autocomplete', 'off'); } };
    window.unregisterAutocompleteInput = () => closeDataList();
    window.registerSelectInput = id => { const e = byId(id); if (e) { e.setAttribute('autocomplete', 'off'); } };
    window.unregisterSelectInput = () => closeDataList();

    // Calendar inputs: Escape leaves the field.
    const calendarKeys = e => { if (e.key === 'Escape') { e.target.blur(); } };
    window.registerInputCalendar = id => { const e = byId(id); if (e) { e.addEventListener('keydown', calendarKeys); } };
    window.unregisterInputCalendar = id => { const e = byId(id); if (e) { e.removeEventListener('keydown', calendarKeys); } };

    // ---- Downloads and uploads ----
    const saveBlob = (blob, fileName) => {
        const url = URL.createObjectURL(blob);
        const a = document.createElement('a');
        a.href = url;
        a.download = fileName || '';
        document.body.appendChild(a);
        a.click();
        a.remove();
        setTimeout(() => URL.revokeObjectURL(url), 1000);
    };
    window.downloadFileFast = function (fileName, contentType, bytes) {
        const data = typeof bytes === 'string' ? Uint8Array.from(atob(bytes), c => c.charCodeAt(0)) : bytes;
        saveBlob(new Blob([data], { type: contentType || 'application/octet-stream' }), fileName);
    };
    window.basicBrowserDownload = function (url) {
        if (!url) {
            return;
        }
        const a = document.createElement('a');
        a.href = url;
        a.download = '';
        document.body.appendChild(a);
        a.click();
        a.remove();
    };

    // The access token that the sign-in library keeps in sessionStorage under this key.
    const accessToken = key => {
        try {
            const user = JSON.parse(sessionStorage.getItem(key) || 'null');
            return user && user.access_token && (!user.expires_at || user.expires_at * 1000 > Date.now()) ? user.access_token : null;
        } catch (e) {
            return null;
        }
    };

    // XHR transfers with the bearer token, reporting to FileDownloadHelper / FileUploadHelper.
    const transfers = new Map();
    function transfer(kind, assembly, method, url, name, key, body, onLoad) {
        const token = accessToken(key);
        if (!token) {
            callStatic(assembly, `OnXhr${kind}JwtTokenError`, name);
            return;
        }
        const xhr = new XMLHttpRequest();
        transfers.set(kind + name, xhr);
        xhr.open(method, url);
        xhr.setRequestHeader('Authorization', `Bearer ${token}`);
        if (kind === 'Download') {
            xhr.responseType = 'blob';
        }
        const progressTarget = kind === 'Upload' ? xhr.upload : xhr;
        progressTarget.onprogress = e => callStatic(assembly, `OnXhr${kind}Progress`, name, e.loaded, e.lengthComputable ? e.total : 0);
        xhr.onload = () => {
            transfers.delete(kind + name);
            if (xhr.status >= 200 && xhr.status < 300) {
                if (onLoad) {
                    onLoad(xhr);
                }
                callStatic(assembly, `OnXhr${kind}Finished`, name);
            } else {
                callStatic(assembly, `OnXhr${kind}StatusCodeError`, name, xhr.status);
            }
        };
        xhr.onabort = () => { transfers.delete(kind + name); callStatic(assembly, `OnXhr${kind}Abort`, name); };
        xhr.onerror = () => { transfers.delete(kind + name); callStatic(assembly, `OnXhr${kind}Error`, name); };
        xhr.ontimeout = () => { transfers.delete(kind + name); callStatic(assembly, `OnXhr${kind}Timeout`, name); };
        xhr.send(body);
    }
    window.downloadWithCredential = function (url, fileName, sessionStorageKey) {
        transfer('Download', clientAssembly, 'GET', url, url, sessionStorageKey, null, xhr => saveBlob(xhr.response, fileName));
    };
    window.stopDownloadWithCredential = url => { const x = transfers.get('Download' + url); if (x) { x.abort(); } };
    window.uploadWithCredential = function (url, fileBytes, fileName, sessionStorageKey) {
        const form = new FormData();
        form.append('file', new Blob([fileBytes]), fileName);
        transfer('Upload', businessLogicAssembly, 'POST', url, fileName, sessionStorageKey, form);
    };
    window.stopUploadWithCredential = name => { const x = transfers.get('Upload' + name); if (x) { x.abort(); } };

    // ---- Online folders: open the online software in a new tab ----
    let saasFolderRef = null;
    window.SetSaasFolderDotNetObject = ref => { saasFolderRef = ref; };

    // A URL opens as is; a folder row is first checked by CanLaunchFolderAsync (which starts it on
    // the server) and then opens the online software. The tab opens at once so that the browser
    // counts it as the user's click; a blocked tab shows the page's pop-up message.
    window.SaasLaunchOpenFolder = function (target) {
        const opened = window.open('', '_blank');
        const isUrl = typeof target === 'string';
        if (!opened) {
            callRef(saasFolderRef, 'PopupBlockerMessageAsync', ...(isUrl ? [] : [target]));
            return;
        }
        if (isUrl) {
            opened.location.href = target;
            return;
        }
        callRef(saasFolderRef, 'CanLaunchFolderAsync', target).then(canLaunch => {
            if (canLaunch && settings.ManageSaasUrl) {
                opened.location.href = settings.ManageSaasUrl;
            } else {
                opened.close();
            }
        });
    };

    // ---- CMS articles: their links call CmsMarketingOperationDownloadFile(code, fileName) ----
    let articleCmsRef = null;
    window.SetArticleCmsDotNetObject = ref => { articleCmsRef = ref; };
    window.CmsMarketingOperationDownloadFile = (code, fileName) => callRef(articleCmsRef, 'CmsMarketingOperationDownloadFile', code, fileName || '');

    // ---- Modals opened from markup links: closeModal(result) closes the current one ----
    let modalServiceRef = null;
    window.setModalService = ref => { modalServiceRef = ref; };
    window.closeModal = result => callRef(modalServiceRef, 'CloseModal', result || null, false);

    // ---- Tutorials: a plain step box over the page ----
    let tutorial = null;
    window.startTutorial = function (managerRef, options, navigationInfos, startStep) {
        const steps = (options && (options.steps || options.Steps)) || [];
        if (!steps.length) {
            // Nothing to show for this profile: the manager still hears that the tour is over.
            callRef(managerRef, 'OnIntroJsExit', 0, '', false);
            return;
        }
        endTutorial(false);
        const box = document.createElement('div');
        box.className = (options.tooltipClass || 'tutorials-tooltip') + ' tutorial-box';
        box.setAttribute('role', 'dialog');
        document.body.appendChild(box);
        tutorial = { ref: managerRef, options: options, steps: steps, navigation: navigationInfos, index: Math.max(0, Math.min((startStep || 1) - 1, steps.length - 1)), box: box };
        showStep();
    };
    // Navigation infos name a step by its data-tutorial value (element_N), or "start" for a step with no element.
    const stepAttribute = step => { const m = /data-tutorial~='([^']+)'/.exec(step.elementQuerySelector || ''); return m ? m[1] : 'start'; };
    const stepElement = step => {
        const selector = step.elementQuerySelector || (step.key ? `[data-tutorial="${step.key}"]` : null);
        return selector ? document.querySelector(selector) : null;
    };
    function navigationFor(step) {
        const infos = tutorial.navigation && (tutorial.navigation.infos || tutorial.navigation.navigationInfos || tutorial.navigation.Infos);
        return Array.isArray(infos) ? infos.find(i => i.currentStepElementDataAttribute === stepAttribute(step)) : null;
    }
    function runClicks(clicks) {
        (clicks || []).forEach(click => {
            const target = click.targetQuerySelector ? document.querySelector(click.targetQuerySelector) : null;
            if (target) {
                target.click();
            }
        });
    }
    function showStep() {
        if (!tutorial) {
            return;
        }
        const step = tutorial.steps[tutorial.index];
        document.querySelectorAll('.tutorial-highlight').forEach(e => e.classList.remove('tutorial-highlight'));
        const element = stepElement(step);
        if (element) {
            element.classList.add('tutorial-highlight');
            if (step.scrollToElement !== false) {
                element.scrollIntoView({ block: 'center', behavior: 'smooth' });
            }
        }
        const o = tutorial.options;
        const last = tutorial.index === tutorial.steps.length - 1;
        tutorial.box.innerHTML = '';
        const title = document.createElement('h3');
        title.textContent = step.title || '';
        const intro = document.createElement('div');
        intro.innerHTML = step.intro || '';
        const buttons = document.createElement('div');
        buttons.className = 'tutorial-buttons';
        const button = (label, action) => {
            const b = document.createElement('button');
            b.type = 'button';
            b.innerHTML = label;
            b.addEventListener('click', action);
            buttons.appendChild(b);
        };
        button(o.skipLabel || '\u00d7', () => endTutorial(false));
        if (tutorial.index > 0) {
            button(o.prevLabel || '\u2039', () => moveStep(-1));
        }
        button(last ? (o.doneLabel || '\u2713') : (o.nextLabel || '\u203a'), () => (last ? endTutorial(true) : moveStep(1)));
        tutorial.box.append(title, intro, buttons);
    }
    function moveStep(delta) {
        const step = tutorial.steps[tutorial.index];
        const navigation = navigationFor(step);
        runClicks(navigation && (delta > 0 ? navigation.nextClicks : navigation.previousClicks));
        tutorial.index += delta;
        const next = tutorial.steps[tutorial.index];
        callRef(tutorial.ref, delta > 0 ? 'OnNextStep' : 'OnPreviousStep', tutorial.index + 1, next.elementQuerySelector || '');
        // A click that changes the page names the element to wait for before the step shows.
        const wait = ((navigation && (delta > 0 ? navigation.nextClicks : navigation.previousClicks)) || []).map(c => c.waitForElementQuerySelector).filter(w => w).pop();
        let tries = 0;
        const show = () => (wait && !document.querySelector(wait) && tries++ < 40 ? setTimeout(show, 150) : showStep());
        setTimeout(show, 150);
    }
    function endTutorial(isLastStep) {
        if (!tutorial) {
            return;
        }
        const t = tutorial;
        tutorial = null;
        t.box.remove();
        document.querySelectorAll('.tutorial-highlight').forEach(e => e.classList.remove('tutorial-highlight'));
        callRef(t.ref, 'OnIntroJsExit', t.index + 1, t.steps[t.index].elementQuerySelector || '', isLastStep);
    }
})();
